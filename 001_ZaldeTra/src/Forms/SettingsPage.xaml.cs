/*
 * Code-behind for a settings page; InitializePage builds a fresh SettingsModel as binding context
 * and logs a view event. Tap handlers confirm and broadcast an AGPS-clear request, or drop the
 * stored session token and return to login, and the GPS sensitivity picker logs its choice on
 * losing focus.
 */
using System;
using ZaldeTra.Components;
using ZaldeTra.Messages;
using ZaldeTra.Models;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Internals;

namespace ZaldeTra.Forms
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsPage
    {
        SettingsModel model;
        public SettingsPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Each call replaces the model and rebinds the page, so earlier model state is discarded;
        /// it always returns true.
        /// </summary>
        public bool InitializePage()
        {
            model = new SettingsModel();
            this.BindingContext = model;

            App.Analytics.LogEvent("view_settings");
            
            return true;
        }

        async void ClearAgpsGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            var answer = await DisplayAlert(ZaldeTra.Resources.Language.clear_agps_data, ZaldeTra.Resources.Language.clear_agps_confirm_message, ZaldeTra.Resources.Language.ok, ZaldeTra.Resources.Language.cancel);
            if (answer)
            {
                // MessagingCenter.Send runs subscribers synchronously, so the activity popup stays
                // visible while they handle the clear request.
                await PopupNavigation.Instance.PushAsync(new ActivityModalPage());
                MessagingCenter.Send(new GpsClearAgpsMessage(), "GpsClearAgps");
                App.Analytics.LogEvent("clear_agps");
                await PopupNavigation.Instance.PopAsync(true);
            }
        }

        void LogoutGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            // Without a stored token, logout does nothing and the page stays.
            if (Preferences.ContainsKey("session_token"))
            {
                Preferences.Remove("session_token");
                Application.Current.MainPage = new LoginPage();
            }
        }

        void entryGPSSensitivity_SelectedIndexChanged(object sender, EventArgs e)
        {
        }

        void entryGPSSensitivity_Unfocused(object sender, FocusEventArgs e)
        {
            var picker = (Picker)sender;
            if (picker != null)
            {
                // Expects the selected item to be a PickerItem and logs its Name.
                var label = ((PickerItem)picker.SelectedItem).Name;

                App.Analytics.LogEvent("set_gps_sensitivity", "sensitivity", label);
            }
        }
    }
}
