using Xamarin.Forms;

namespace ZaldeTra.Controls
{
    /// <summary>
    /// A one-unit-high rule across the available width, drawn in Color.
    /// </summary>
    public class HorizontalLine : BoxView
    {
        public HorizontalLine()
        {
            HeightRequest = 1;
            HorizontalOptions = LayoutOptions.FillAndExpand;
        }
    }
}
