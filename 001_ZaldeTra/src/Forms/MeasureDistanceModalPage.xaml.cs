/*
 * A popup page shows a distance message through SetMessage and offers three buttons. Each button
 * raises MeasureDistanceUpdated with its own result value and then pops the top popup from the
 * shared popup stack.
 */
using System;

using Rg.Plugins.Popup.Pages;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Rg.Plugins.Popup.Services;

namespace ZaldeTra.Forms
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MeasureDistanceModalPage : PopupPage
    {
        /// <summary>
        /// Raised once per button press, and only handlers attached before that press receive the
        /// choice.
        /// </summary>
        public event EventHandler<MeasureDistanceModalPageResult> MeasureDistanceUpdated;

        public MeasureDistanceModalPage()
        {
            InitializeComponent();
        }

        public void SetMessage(string message)
        {
            LabelDistanceMeasured.Text = message;
        }

        private async void ButtonContinue_Clicked(object sender, EventArgs e)
        {
            // Handlers run before the popup is removed, so they still see this page on the popup
            // stack.
            MeasureDistanceUpdated?.Invoke(this, MeasureDistanceModalPageResult.Continue);
            await PopupNavigation.Instance.PopAsync();
        }

        private async void ButtonMarkDriveDistance_Clicked(object sender, EventArgs e)
        {
            MeasureDistanceUpdated?.Invoke(this, MeasureDistanceModalPageResult.MarkDrive);
            await PopupNavigation.Instance.PopAsync();
        }

        private async void ButtonClear_Clicked(object sender, EventArgs e)
        {
            MeasureDistanceUpdated?.Invoke(this, MeasureDistanceModalPageResult.Clear);
            await PopupNavigation.Instance.PopAsync();
        }
    }
}
