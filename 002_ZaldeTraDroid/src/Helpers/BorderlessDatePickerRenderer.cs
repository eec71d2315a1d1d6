/*
 * Renders a Xamarin.Forms DatePicker on Android without its native underline by replacing the
 * native control's background with a transparent colour each time a new element is attached.
 */
using Android.Content;
using Android.Graphics.Drawables;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace ZaldeTra.Droid.Helpers
{
    public class BorderlessDatePickerRenderer: DatePickerRenderer
    {
        public BorderlessDatePickerRenderer(Context context) : base(context)
        {
            AutoPackage = false;
        }

        protected override void OnElementChanged(ElementChangedEventArgs<DatePicker> e)
        {
            base.OnElementChanged(e);

            // Skipped when no native view exists, so the background is set only on a live control.
            if (Control != null)
            {
                Control.Background = new ColorDrawable(Android.Graphics.Color.Transparent);
            }
        }
    }
}
