/*
 * Shows the signed-in user's own profile from locally saved profile data and opens the editing,
 * handicap, analysis, follower and friend-search pages from taps. The constructor binds a model
 * built from the saved detail straight away. Each time the page appears, the saved data is
 * refreshed from the server using the stored session token, and the model is built again.
 * UpdateModelFromUserDetail replaces both the model and BindingContext on every call rather than
 * changing the existing model. Portrait edits go through a popup whose ImageUpdated event calls
 * back into the upload handler, which writes the new key into the current model.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using ZaldeTra.Components;
using ZaldeTra.Models;
using ZaldeTra.Resources;
using Rg.Plugins.Popup.Services;
using SkiaSharp;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZaldeTra.Forms
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ViewUserProfilePage : ContentPage
    {
        //This is bound to the xaml
        ViewUserProfileModel model;
        
        /// <summary>
        /// Building the model before the server refresh lets the page show whatever profile data is
        /// already saved, or an empty model if there is none.
        /// </summary>
        public ViewUserProfilePage()
        {
            //Load the xaml file
            InitializeComponent();
            
            //Update the page's model based on profile data
            UpdateModelFromUserDetail();
            
            //Load the resources (images) from resource folders
            ImageDriveLeft.Source = ImageSource.FromResource("ZaldeTra.Resources.Images.drive_left.png", typeof(ViewUserProfilePage).GetTypeInfo().Assembly);
            // These images are read from resources embedded in the assembly that holds this page,
            // so each name must match the embedded resource path exactly.
            ImageDriveHit.Source = ImageSource.FromResource("ZaldeTra.Resources.Images.drive_hit.png", typeof(ViewUserProfilePage).GetTypeInfo().Assembly);
            ImageDriveRight.Source = ImageSource.FromResource("ZaldeTra.Resources.Images.drive_right.png", typeof(ViewUserProfilePage).GetTypeInfo().Assembly);
        }
        
        //When showing the page
        protected override void OnAppearing()
        {
            // LoadModelFromProfileData is async void, so OnAppearing logs the analytics event and
            // returns without waiting for the refresh; the model bound earlier stays visible until
            // the refresh finishes and the model is rebuilt.
            base.OnAppearing();
            
            //Load the model from the profile data
            LoadModelFromProfileData();
            
            //Analytics
            App.Analytics.LogEvent("view_self_profile");
        }
        
        //This is triggered by OnAppearing
        public async void LoadModelFromProfileData()
        {
            //Update the current maintained profile data and cache
            await App.UpdateUserInfoAsync(Preferences.Get("session_token", ""), false);

            //Load the profile data into the model
            UpdateModelFromUserDetail();
        }

        //This converts saved profile data (API response) into the page's model
        // And then into something bound to the xaml page content
        private void UpdateModelFromUserDetail()
        {
            //Create a new model that will be binded to the xaml context
            model = new ViewUserProfileModel();
            
            //Load the saved profile data
            model.Detail = Utilities.GetUserDetail();
            
            //Update the model
            if (model.Detail != null)
            {
                // This block runs only when saved detail exists; otherwise the page is bound to a
                // model with no name, statistics or charts.
                model.PortraitKey = model.Detail.UserInfo.PortraitKey;
                // Concatenating a null string in C# yields an empty string, so a missing first
                // name gives " Lee" instead of throwing; "Ann" and "Lee" give "Ann Lee".
                model.Name = model.Detail.UserInfo.FirstName + " " + model.Detail.UserInfo.LastName;
                model.Handicap = model.Detail.UserInfo.Handicap;
                // A level outside 0 to 3 matches no case, so LicenseLevel keeps whatever value a
                // new ViewUserProfileModel starts with.
                switch (model.Detail.UserInfo.LicenseLevel)
                {
                    case 0:
                        model.LicenseLevel = Language.free;
                        break;
                    case 1:
                        model.LicenseLevel = Language.legacy;
                        break;
                    case 2:
                        model.LicenseLevel = Language.premium;
                        break;
                    case 3:
                        model.LicenseLevel = Language.beta_test;
                        break;
                }
                model.GenderTypeCode = model.Detail.UserInfo.GenderTypeCode;
                model.Followers = model.Detail.UserInfo.Followers;
                model.Following = model.Detail.UserInfo.Following;
                // The list is created even when UserStats is null, so the statistics list is bound
                // as empty in that case, and the fairway values and charts are left unset.
                model.CareerStatistics = new List<UserStatistic>();
                if (model.Detail.UserStats != null)
                {
                    // The order of these Add calls is the order in which the statistics are
                    // listed. ShowStatChipping controls two entries: chips per hole here, and up
                    // and downs further down.
                    if (model.Detail.UserInfo.ShowStatChipping)
                    {
                        model.CareerStatistics.Add(new UserStatistic()
                            {Name = Language.chips_per_hole, Value = model.Detail.UserStats.ChipPitchSandDisplay});
                    }

                    if (model.Detail.UserInfo.ShowStatStableford)
                    {
                        model.CareerStatistics.Add(new UserStatistic()
                            {Name = Language.stableford_pts, Value = model.Detail.UserStats.StablefordDisplay});
                    }

                    if (model.Detail.UserInfo.ShowStatFairways)
                    {
                        model.CareerStatistics.Add(new UserStatistic()
                            {Name = Language.fairways, Value = model.Detail.UserStats.FairwaysDisplay});
                    }

                    if (model.Detail.UserInfo.ShowStatGIR)
                    {
                        model.CareerStatistics.Add(new UserStatistic()
                            {Name = Language.gir, Value = model.Detail.UserStats.GreensDisplay});
                    }

                    if (model.Detail.UserInfo.ShowStatSandSaves)
                    {
                        model.CareerStatistics.Add(new UserStatistic()
                            {Name = Language.sand_save_pct, Value = model.Detail.UserStats.SandSavesDisplay});
                    }

                    // This is the second entry that depends on the chipping flag, so it appears
                    // sixth, after sand saves, when that flag is set.
                    if (model.Detail.UserInfo.ShowStatChipping)
                    {
                        model.CareerStatistics.Add(new UserStatistic()
                            {Name = Language.up_downs, Value = model.Detail.UserStats.UpAndDownsDisplay});
                    }

                    if (model.Detail.UserInfo.ShowStatPenaltys)
                    {
                        model.CareerStatistics.Add(new UserStatistic()
                        {
                            Name = Language.no_penalty_strokes, Value = model.Detail.UserStats.PenaltyStrokesDisplay
                        });
                    }

                    // These two flags and the fairway values are copied only when UserStats
                    // exists, so a missing stats record leaves them at the model's defaults.
                    model.ShowStatFairways = model.Detail.UserInfo.ShowStatFairways;
                    model.ShowStatPutts = model.Detail.UserInfo.ShowStatPutts;
                    model.FairwaysLeft = model.Detail.UserStats.FairwaysLeftDisplay;
                    model.FairwaysHit = model.Detail.UserStats.FairwaysHitDisplay;
                    model.FairwaysRight = model.Detail.UserStats.FairwaysRightDisplay;
                    model.FairwaysNotSpecified = model.Detail.UserStats.FairwaysNotSpecifiedDisplay;
                    
                    //Charts
                    int chartFontSize = Utilities.GetChartFontSize();
                    // The scoring chart is built from the count for each score category together
                    // with the total and recorded hole counts. chartFontSize is read once and used
                    // for both charts, so their text sizes match.
                    model.CareerStatisticsChart = Utilities.GetScoringBreakdownChart(model.Detail.UserStats.TotalScore, Language.avg_score, 10, model.Detail.UserStats.Eagles,
                        model.Detail.UserStats.Birdies, model.Detail.UserStats.Pars,
                        model.Detail.UserStats.Bogeys, model.Detail.UserStats.DoubleBogeys,
                        model.Detail.UserStats.Others, model.Detail.UserStats.NotRecorded,
                        model.Detail.UserStats.TotalHoles, chartFontSize);
                    model.PuttingStatisticsChart = Utilities.GetPuttingBreakdownChart(model.Detail.UserStats.Putts, Language.putts_per_hole, 5,
                        model.Detail.UserStats.PuttsLess2, model.Detail.UserStats.PuttsEqual2,
                        model.Detail.UserStats.PuttsGreater2, model.Detail.UserStats.PuttsHoles, chartFontSize);
                }
            }

            //Bind the model
            BindingContext = model;
        }

        //Starts the edit profile information page
        private async void btnEditProfile_Clicked(object sender, EventArgs e)
        {
            // Nothing happens, not even the click sound, when no profile detail is saved, because
            // the edit page is initialised from that detail's UserInfo.
            var detail = Utilities.GetUserDetail();
            if (detail != null)
            {
                App.Effect.KeyboardClick();
                var editUserProfilePage = new EditUserProfilePage();
                editUserProfilePage.InitializePage(detail.UserInfo);
                await Navigation.PushAsync(editUserProfilePage);
            }
        }

        //Called when the edit image popup returns a new image;
        // uploads it and stores the new portrait key.
        private async void ViewUserProfile_UpdateImage(object sender, EditImageModalPageResult result)
        {
            try
            {
                if (result.EditedImage != null)
                {
                    //Upload the image
                    using var image = SKImage.FromBitmap(result.EditedImage);
                    // The using declarations keep the image, encoded data and stream alive until
                    // the end of the if block, which is after the awaited upload has read the
                    // stream.
                    using var data = image.Encode(SKEncodedImageFormat.Png, 90);
                    using var imageStream = data.AsStream();
                    // The response text is treated as the portrait key. An empty or null response
                    // leaves the model and the saved data unchanged.
                    var newKey = await ApiClient.UploadPortrait(Preferences.Get("session_token", ""), imageStream);
                    
                    //Parse the response and replace
                    if (!string.IsNullOrEmpty(newKey))
                    {
                        // Every double-quote character is removed, so a response body of "k42"
                        // with quotes becomes k42.
                        newKey = newKey.Replace("\"", "");
                        // The saved profile data is refreshed too, so the edit page shows the new portrait.
                        model.PortraitKey = newKey;
                        await App.UpdateUserInfoAsync(Preferences.Get("session_token", ""), false);
                    }
                }

            }
            catch (Exception e)
            {
                // Failures during encoding, upload or refresh are logged here rather than
                // rethrown. Because this handler is async void, an exception escaping it could not
                // be caught by the popup that raised the event.
                App.Log.Error("EditUserProfilePage.xaml.cs", e.Message);
            }
        }
        
        //Starts the edit image portrait page
        private async void EditPortraitGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            var editImage = new EditImageModalPage();
            // The handler is subscribed before the popup is shown. Each tap creates a new popup
            // with its own subscription, so an update from one popup runs
            // ViewUserProfile_UpdateImage once.
            editImage.ImageUpdated += ViewUserProfile_UpdateImage;
            // The popup is asked for a circular crop with a desired width of 200, and the result
            // it returns is what gets uploaded.
            editImage.Mode = EditImageMode.Circular;
            editImage.DesiredWidth = 200;
            await PopupNavigation.Instance.PushAsync(editImage);
        }

        //Starts the user handicap page
        private async void ViewHandicapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            var detail = Utilities.GetUserDetail();
            if (detail != null)
            {
                App.Effect.KeyboardClick();
                var handicapPage = new HandicapPage();
                // The handicap page is pointed at the signed-in user's own id, taken from the
                // saved detail, so it also needs that detail to exist.
                handicapPage.PersonId = detail.UserInfo.UserId;
                await Navigation.PushAsync(handicapPage);
            }
        }

        //Starts the game analysis page
        private async void ViewGameAnalysisGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            // Unlike the other navigation handlers, this one does not check for saved profile
            // detail before opening its page.
            App.Effect.KeyboardClick();
            var gameAnalysisPage = new GameAnalysisPage();
            await Navigation.PushAsync(gameAnalysisPage);
        }

        //Follower/following click handlers
        //Both launch ManageFollowersPage with a different flag
        private async void FollowersGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            var userDetail = Utilities.GetUserDetail();
            if (userDetail != null)
            {
                var manageFollowersPage = new ManageFollowersPage();
                manageFollowersPage.InitializePage(FollowerState.Followers, userDetail.UserInfo.UserId);
                await Navigation.PushAsync(manageFollowersPage);
                // Here the click sound plays only after the push has finished, while the edit and
                // handicap handlers play it before pushing.
                App.Effect.KeyboardClick();
            }
        }

        /// <summary>
        /// This handler mirrors the followers handler, passing FollowerState.Following so the same
        /// page lists the accounts the user follows.
        /// </summary>
        private async void FollowingGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            var userDetail = Utilities.GetUserDetail();
            if (userDetail != null)
            {
                var manageFollowersPage = new ManageFollowersPage();
                manageFollowersPage.InitializePage(FollowerState.Following, userDetail.UserInfo.UserId);
                await Navigation.PushAsync(manageFollowersPage);
                App.Effect.KeyboardClick();
            }
        }

        //Create the find friends page and tell it to load the following data
        private async void ToolbarItemFindFriends_Clicked(object sender, EventArgs e)
        {
            //Push an activity page first
            await PopupNavigation.Instance.PushAsync(new ActivityModalPage());
            var findFriendsPage = new FindFriendsPage();
            // The find friends page is given an empty following list. It is pushed only when
            // InitializePage returns true, and the activity popup stays on screen while
            // InitializePage runs.
            if (await findFriendsPage.InitializePage(new List<FollowingItem>()
            {
            }))
            {
                await Navigation.PushAsync(findFriendsPage);
            }
            // The activity popup is popped whether or not the find friends page was pushed.
            await PopupNavigation.Instance.PopAsync();
        }
    }
}
