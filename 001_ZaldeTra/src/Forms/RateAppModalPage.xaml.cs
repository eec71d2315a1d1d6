/*
 * Shows a popup asking the user to rate the app, with a message naming the Play Store or App Store
 * depending on the platform. Each of its three buttons writes "show_rating_count" to Preferences
 * and then closes the popup.
 */
using System;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZaldeTra.Forms
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RateAppModalPage : PopupPage
    {
        public string rateMessage { get; set; }
       
        public RateAppModalPage()
        {
            InitializeComponent();
            var storeName = Device.RuntimePlatform == Device.Android ? ZaldeTra.Resources.Language.play_store : ZaldeTra.Resources.Language.app_store;
            rateMessage = string.Format(ZaldeTra.Resources.Language.please_rate_message, storeName);
            // rateMessage raises no change notification, so it must be set before BindingContext
            // is assigned for the binding to pick up the formatted text.
            BindingContext = this;
        }


        private async void ButtonRateNow_Clicked(object sender, EventArgs e)
        {
            if (Device.RuntimePlatform == Device.Android)
            {
                await Browser.OpenAsync(new Uri("https://play.google.com/store/apps/details?id=com.example.app"), BrowserLaunchMode.External);
            }
            else if (Device.RuntimePlatform == Device.iOS)
            {
                await Browser.OpenAsync(new Uri("https://apps.apple.com/app/id0000000000"), BrowserLaunchMode.External);
            }
            // On platforms other than Android or iOS no store page opens, but the count is still
            // set to -1 and the popup closes.
            Preferences.Set("show_rating_count", -1);
            await PopupNavigation.Instance.PopAsync(true);
        }

        private async void ButtonNotNow_Clicked(object sender, EventArgs e)
        {
            // Stores 0, unlike the -1 stored by the other two buttons.
            Preferences.Set("show_rating_count", 0);
            await PopupNavigation.Instance.PopAsync(true);
        }

        private async void ButtonNeverAskAgain_Clicked(object sender, EventArgs e)
        {
            // never wannagain rate
            Preferences.Set("show_rating_count", -1);
            await PopupNavigation.Instance.PopAsync(true);
        }


    }
}
