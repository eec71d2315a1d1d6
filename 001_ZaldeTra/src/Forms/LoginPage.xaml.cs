/*
 * Drives sign-in and sign-up on one page, which holds four panels: a landing panel, an email login
 * form, an account-creation form and a Ghin login form. Email login, registration, Ghin login and
 * native Apple sign-in share one pattern: show an ActivityModalPage busy popup, call ApiClient,
 * and on success save the session token under the "session_token" preference, load user info with
 * App.UpdateUserInfoAsync, log an analytics event, and replace the app's MainPage with a
 * NavigationPage around TabLandingPage. Google sign-in, and Apple sign-in off iOS, go through a
 * browser flow in PerformWebAuth instead.
 */
using ZaldeTra.Components;
using ZaldeTra.Interfaces;
using ZaldeTra.Resources;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZaldeTra.Forms
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage : ContentPage
    {
        public LoginPage()
        {
            // InitializeComponent must run first, because it assigns the named XAML elements
            // (ImageLogo and the buttons) that the following lines set.
            InitializeComponent();

            // Embedded resources are found by manifest name, which is the default namespace, then
            // the folder path, then the file name, joined with dots; a renamed or moved image gets
            // no source and shows nothing.
            ImageLogo.Source = ImageSource.FromResource(
                        "ZaldeTra.Resources.Images.logo.png",
                        typeof(LoginPage).GetTypeInfo().Assembly);
            btnSignUpWithGoogle.ImageSource = ImageSource.FromResource(
                        "ZaldeTra.Resources.Images.g-logo.png",
                        typeof(LoginPage).GetTypeInfo().Assembly);

            btnSignUpWithApple.ImageSource = ImageSource.FromResource(
                        "ZaldeTra.Resources.Images.a-logo.png",
                        typeof(LoginPage).GetTypeInfo().Assembly);

            btnSignInWithGhin.ImageSource = ImageSource.FromResource(
                        "ZaldeTra.Resources.Images.ghinlogo.png",
                        typeof(LoginPage).GetTypeInfo().Assembly);
        }

        /// <summary>
        /// Email login. The busy popup is pushed before the API call and popped at the end on both
        /// branches, so the spinner covers the whole exchange.
        /// </summary>
        private async void BtnLogin_Clicked(object sender, EventArgs e)
        {
            await PopupNavigation.Instance.PushAsync(new ActivityModalPage());

            var response = await ApiClient.LoginAsync(this.entryLoginUserName.Text, this.entryLoginPassword.Text);
            if (response.Success)
            {
                var token = response.Token.ToString();
                // The token is saved before UpdateUserInfoAsync runs, so it is already stored by
                // the time user info is fetched with it.
                Xamarin.Essentials.Preferences.Set("session_token", token);

                await App.UpdateUserInfoAsync(token);

                // Email logins are logged with the source "golf", not "email".
                LogNewSessionEvent(response.UserID, "golf");

                Xamarin.Forms.Application.Current.MainPage = new NavigationPage(new TabLandingPage { });
            }
            else
            {
                // DisplayAlert is awaited before PopAsync, so the busy popup stays open until the
                // user dismisses the failure alert.
                await DisplayAlert(Language.login_failed, response.Message, Language.ok);
            }

            await PopupNavigation.Instance.PopAsync();
        }

        private async void btnForgotPassword_Clicked(object sender, EventArgs e)
        {
            try
            {

                // The reset page is built from the ApiPath setting and opened in the system
                // browser. A failure is only logged and the user sees no message.
                await Browser.OpenAsync(AppSettingsManager.Settings["ApiPath"] + "/Home/ForgotPassword");
            }
            catch (Exception ex)
            {
                App.Log.Error("LoginPage.xaml.cs", ex.Message);
            }
        }

        /// <summary>
        /// Registration runs the same steps as email login, but logs "user_new_account" with the
        /// user id and not the session event.
        /// </summary>
        private async void btnCreateAccountSubmit_Clicked(object sender, EventArgs e)
        {
            await PopupNavigation.Instance.PushAsync(new ActivityModalPage());

            var response = await ApiClient.RegisterAsync(this.entryCreateEmail.Text, this.entryCreateFirstName.Text, this.entryCreateLastName.Text, this.entryCreatePassword.Text);
            if (response.Success)
            {
                var token = response.Token.ToString();
                Xamarin.Essentials.Preferences.Set("session_token", token);

                await App.UpdateUserInfoAsync(token);

                App.Analytics.LogEvent("user_new_account", "user_id", response.UserID.ToString());

                Xamarin.Forms.Application.Current.MainPage = new NavigationPage(new TabLandingPage { });

            }
            else
            {
                await DisplayAlert(Language.create_account_failed, response.Message, Language.ok);
            }

            await PopupNavigation.Instance.PopAsync();
        }

        /// <summary>
        /// Ghin login is the email login flow using a Ghin number and password, and it logs the
        /// source "ghin".
        /// </summary>
        private async void btnGhinLogin_Clicked(object sender, EventArgs e)
        {
            await PopupNavigation.Instance.PushAsync(new ActivityModalPage());

            var response = await ApiClient.GhinLoginAsync(this.entryGhinNumber.Text, this.entryGhinPassword.Text);
            if (response.Success)
            {
                var token = response.Token.ToString();
                Xamarin.Essentials.Preferences.Set("session_token", token);

                await App.UpdateUserInfoAsync(token);
                LogNewSessionEvent(response.UserID, "ghin");

                Xamarin.Forms.Application.Current.MainPage = new NavigationPage(new TabLandingPage { });
            }
            else
            {
                await DisplayAlert(Language.login_failed, response.Message, Language.ok);
            }

            await PopupNavigation.Instance.PopAsync();
        }

        /// <summary>
        /// Each of the four panel handlers sets all four IsVisible flags, so exactly one panel is
        /// visible after any of them runs.
        /// </summary>
        private void btnSignupWithEmail_Clicked(object sender, EventArgs e)
        {
            this.ContentViewLanding.IsVisible = false;
            this.ContentViewLoginAccount.IsVisible = false;

            this.ContentViewCreateAccount.IsVisible = true;
            this.ContentViewSignInWithGhin.IsVisible = false;
        }

        private void btnSignInWithEmail_Clicked(object sender, EventArgs e)
        {

            this.ContentViewLanding.IsVisible = false;
            this.ContentViewCreateAccount.IsVisible = false;

            this.ContentViewLoginAccount.IsVisible = true;
            this.ContentViewSignInWithGhin.IsVisible = false;
        }

        /// <summary>
        /// Back link from any form. It returns to the landing panel and hides the three forms.
        /// </summary>
        private void LabelBackToSignup_Tapped(object sender, EventArgs e)
        {
            this.ContentViewLanding.IsVisible = true;
            this.ContentViewLoginAccount.IsVisible = false;
            this.ContentViewCreateAccount.IsVisible = false;
            this.ContentViewSignInWithGhin.IsVisible = false;
        }

        private void btnSignInWithGhin_Clicked(object sender, EventArgs e)
        {
            this.ContentViewLanding.IsVisible = false;
            this.ContentViewLoginAccount.IsVisible = false;
            this.ContentViewCreateAccount.IsVisible = false;
            this.ContentViewSignInWithGhin.IsVisible = true;
        }

        private async void btnSigninWithApple_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Only iOS uses the native Apple service. Every other platform uses the browser
                // flow.
                if (Device.RuntimePlatform == "iOS")
                {
                    await PopupNavigation.Instance.PushAsync(new ActivityModalPage());

                    var authService = DependencyService.Get<IAppleSignInService>();
                    // If no IAppleSignInService is registered the ?. yields a null task and
                    // awaiting it throws; the outer catch closes the busy popup and reports it.
                    var appleResponse = await authService?.SignInAsync();

                    // A null Apple response, or a login the server rejects, falls through to the
                    // generic sign-in error below.
                    if (appleResponse != null)
                    {
                        var response = await ApiClient.AppleTokenLoginAsync(appleResponse.AuthCode, string.Empty);
                        if (response.Success)
                        {
                            var token = response.Token.ToString();
                            Xamarin.Essentials.Preferences.Set("session_token", token);

                            await App.UpdateUserInfoAsync(token);
                            LogNewSessionEvent(response.UserID, "apple");

                            // On success the popup is popped before MainPage is swapped, and the
                            // return skips the shared error alert and pop that follow.
                            await PopupNavigation.Instance.PopAsync();

                            Xamarin.Forms.Application.Current.MainPage = new NavigationPage(new TabLandingPage { });
                            return;
                        }
                    }

                    // One alert covers both a cancelled or empty Apple response and a server
                    // refusal.
                    await DisplayAlert(Language.error, Language.signin_error, Language.ok);

                    await PopupNavigation.Instance.PopAsync();
                }
                else
                {
                    // PerformWebAuth is async void and is not awaited, so this catch never sees
                    // its exceptions; it catches and reports them itself.
                    PerformWebAuth("/Home/AppleMobileAuth", "apple");
                }
            }
            catch (Exception ex)
            {
                await ReportSignInFailure(ex);
            }
        }

        /// <summary>
        /// async void so callers fire and forget it; every failure, including a cancelled browser
        /// sign-in, is caught here. One after the busy popup is shown closes it and is reported.
        /// </summary>
        private async void PerformWebAuth(string apiMethod, string source)
        {

            try
            {

                // Opens ApiPath plus apiMethod in the browser and waits for a redirect to the
                // app's callback scheme, which the platform projects must register.
                WebAuthenticatorResult authResult = await WebAuthenticator.AuthenticateAsync(
                    new Uri(AppSettingsManager.Settings["ApiPath"] + apiMethod),
                    new Uri("com.brarivia.auth://"));

                // The redirect must carry exactly two properties, newUser and session. Any other
                // count ends the flow silently, with no popup and no message.
                if (authResult != null && authResult.Properties.Count == 2)
                {
                    await PopupNavigation.Instance.PushAsync(new ActivityModalPage());
                    // Convert.ToBoolean accepts only "True"/"False" in any case, so a different
                    // value throws and is reported by the catch below, which removes the popup.
                    var newUser = Convert.ToBoolean(authResult.Properties["newUser"]);
                    var session = authResult.Properties["session"];

                    // An empty session, or a null userDetail below, leaves the user on this page.
                    // The popup is still popped, but no alert is shown.
                    if (!string.IsNullOrEmpty(session))
                    {
                        Xamarin.Essentials.Preferences.Set("session_token", session);

                        var userDetail = await App.UpdateUserInfoAsync(session);
                        if (userDetail != null)
                        {
                            // The user id comes from the fetched user details, because this flow
                            // has no ApiClient response that carries one.
                            LogNewSessionEvent(userDetail.UserInfo.UserId, source);
                            Xamarin.Forms.Application.Current.MainPage = new NavigationPage(new TabLandingPage { });
                        }
                    }
                    await PopupNavigation.Instance.PopAsync();
                }

            }
            catch (Exception ex)
            {
                await ReportSignInFailure(ex);
            }
        }
        /// <summary>
        /// Google sign-in uses the browser flow on every platform.
        /// </summary>
        private void btnSigninWithGoogle_Clicked(object sender, EventArgs e)
        {
            PerformWebAuth("/Home/GoogleMobileAuth", "google");
        }

        /// <summary>
        /// Logs a failed Apple or browser sign-in; one that got as far as the busy popup closes it
        /// and shows the sign-in error.
        /// </summary>
        private async Task ReportSignInFailure(Exception ex)
        {
            App.Log.Error("LoginPage.xaml.cs", ex.Message);
            // The popup check separates failures that happen before the busy popup from later
            // ones. For example, a cancelled browser sign-in throws before the popup is pushed, so
            // it is only logged. PopAsync removes the top popup, and on this page that can only be
            // the busy one.
            if (PopupNavigation.Instance.PopupStack.Any(p => p is ActivityModalPage))
            {
                await PopupNavigation.Instance.PopAsync();
                await DisplayAlert(Language.error, Language.signin_error, Language.ok);
            }
        }

        /// <summary>
        /// Shared by email, Ghin, Apple and browser sign-ins. It sends one "user_new_session" event
        /// with the user id and the sign-in source as parameters.
        /// </summary>
        private void LogNewSessionEvent(Guid userId, string source)
        {
            var param = new Dictionary<string, string>();
            param.Add("user_id", userId.ToString());
            param.Add("source", source);

            App.Analytics.LogEvent("user_new_session", param);
        }
    }
}
