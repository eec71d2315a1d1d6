using Xamarin.Forms;

namespace ZaldeTra.Components
{
    /// <summary>
    /// A rounded frame that casts a shadow unless HasShadow is turned off.
    /// </summary>
    public class DropShadowFrame : Frame
    {
        public DropShadowFrame()
        {
            HasShadow = true;
            CornerRadius = 10;
        }
    }
}
