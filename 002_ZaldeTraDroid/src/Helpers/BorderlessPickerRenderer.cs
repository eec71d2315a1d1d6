/*
 * Removes the Android picker's background, margins and padding so a Xamarin.Forms Picker draws
 * flush with the views around it.
 */
using Android.Content;
using Android.Views;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace ZaldeTra.Droid.Helpers
{
    public class BorderlessPickerRenderer: PickerRenderer
    {
        public BorderlessPickerRenderer(Context context) : base(context)
        {
            AutoPackage = false;
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Picker> e)
        {
            base.OnElementChanged(e);

            // Runs only on first attachment, when there is no previous element, so the layout
            // reset is applied once.
            if (e.OldElement == null)
            {
                Control.Background = null;

                // Copying the control's current layout parameters keeps its width and height while
                // the margins are zeroed; the same object is then given to both the renderer and
                // the control.
                ViewGroup.MarginLayoutParams marginLayout = new ViewGroup.MarginLayoutParams(Control.LayoutParameters);
                marginLayout.SetMargins(0, 0, 0, 0);

                this.LayoutParameters = marginLayout;
                Control.LayoutParameters = marginLayout;
                Control.SetPadding(0, 0, 0, 0);
                this.SetPadding(0, 0, 0, 0);
            }
        }
    }
}
