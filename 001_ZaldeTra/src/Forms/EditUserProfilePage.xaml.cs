/*
 * Lets the user edit their profile and send the changes to the server. InitializePage creates an
 * EditUserProfileModel from the given user information and binds the page to it, so it must run
 * before saving. On save, a busy popup is shown and the model's values are copied onto the user
 * detail from Utilities.GetUserDetail. That full record is sent through ApiClient.UpdateUserAsync,
 * and the page closes only when the call reports success.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZaldeTra.Components;
using Xamarin.Essentials;
using ZaldeTra.Models;
using Rg.Plugins.Popup.Services;

namespace ZaldeTra.Forms
{
    //
    // Allows the user to edit personal information about themselves, and sync it with their online account
    //
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EditUserProfilePage : ContentPage
    {
        /// <summary>
        /// Set by InitializePage and read by btnSave_Clicked; if save runs while this is still
        /// null, the resulting exception is caught, logged and the page stays open.
        /// </summary>
        EditUserProfileModel model;

        public EditUserProfilePage()
        {
            InitializeComponent();
        }

        //
        // Populates the page with user information from the EditUserProfileModel
        //
        public bool InitializePage(UserInformation userInfo)
        {
            // A new model on each call keeps edits from an earlier initialization from carrying
            // over.
            model = new EditUserProfileModel();
            
            model.PopulateFromUserInfo(userInfo);
            App.Analytics.LogEvent("edit_user_profile", "user_id", userInfo.UserId.ToString());
            // Set after the model is filled so the bindings read the loaded values.
            BindingContext = model;

            // Every path returns true.
            return true;
        }

        //
        // Attempt to synchronize our information with the server and navigate back to the settings page
        //
        async void btnSave_Clicked(object sender, EventArgs e)
        {
            // Shown before the try block and removed at the end after the catch, so the busy popup
            // closes whether the save succeeds, fails or throws.
            await PopupNavigation.Instance.PushAsync(new ActivityModalPage(), true);
            try
            {
                var userDetail = Utilities.GetUserDetail();

                // With no stored user detail, nothing is sent and the page stays open.
                if (userDetail != null)
                {
                    userDetail.UserInfo.FirstName = model.FirstName;
                    userDetail.UserInfo.LastName = model.LastName;

                    // Country and region are overwritten only when one is selected, so an empty
                    // selection keeps the stored values.
                    if (model.SelectedCountry != null)
                    {
                        userDetail.UserInfo.CountryCode = model.SelectedCountry.Id;
                        userDetail.UserInfo.CountryName = model.SelectedCountry.Name;
                    }
                    if (model.SelectedRegion != null)
                    {
                        userDetail.UserInfo.RegionCode = model.SelectedRegion.Id;
                        userDetail.UserInfo.RegionName = model.SelectedRegion.Name;
                    }

                    userDetail.UserInfo.City = model.City;
                    userDetail.UserInfo.Summary = model.Summary;
                    userDetail.UserInfo.Private = model.Private;

                    userDetail.UserInfo.HandicapStartDate = model.HandicapStartDate;
                    userDetail.UserInfo.HandicapNumber = model.HandicapNumber;
                    userDetail.UserInfo.HandicapMode = model.HandicapMode;
                    userDetail.UserInfo.Handicap = model.Handicap;
                    userDetail.UserInfo.GhinPassword = model.GhinPassword;
                    userDetail.UserInfo.PostScoresToGhin = model.PostScoresToGhin;

                    userDetail.UserInfo.ShowStatPutts = model.ShowStatPutts;
                    userDetail.UserInfo.ShowStatFairways = model.ShowStatFairways;
                    userDetail.UserInfo.ShowStatGIR = model.ShowStatGIR;
                    userDetail.UserInfo.ShowStatDriveClub = model.ShowStatDriveClub;
                    userDetail.UserInfo.ShowStatApproachClub = model.ShowStatApproachClub;
                    userDetail.UserInfo.ShowStatDriveDistance = model.ShowStatDriveDistance;
                    userDetail.UserInfo.ShowStatPuttDistance = model.ShowStatPuttDistance;
                    userDetail.UserInfo.ShowStatSandSaves = model.ShowStatSandSaves;
                    userDetail.UserInfo.ShowStatChipping = model.ShowStatChipping;
                    userDetail.UserInfo.ShowStatStableford = model.ShowStatStableford;
                    userDetail.UserInfo.ShowStatPenaltys = model.ShowStatPenaltys;

                    // The whole UserInfo record is sent, not just the fields edited here.
                    var payload = new WebApiUpdateUserRequest
                    {
                        Information = userDetail.UserInfo
                    };

                    // With no stored token the empty default is sent; on a false result the page
                    // stays open with no message.
                    if (await ApiClient.UpdateUserAsync(Preferences.Get("session_token", ""), payload)) // true if successful
                        await Navigation.PopAsync(); // close the page
                }
            }
            catch (Exception exc)
            {
                // Only the exception message is logged; the stack trace is dropped.
                App.Log.Error("EditUserProfilePage.xaml.cs", exc.Message);
            }
            await PopupNavigation.Instance.PopAsync(true);
        }
    }
}
