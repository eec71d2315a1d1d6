/*
 * Shows another user's profile. After the page is built, a caller must await InitializePage with
 * the person's id. That call fetches the profile using the stored session token, copies it into a
 * ViewUserModel, builds the visible statistics list and two charts, and sets the model as the
 * binding context. Tapping opens that user's handicap page. The follow button sends a follow or
 * unfollow request, then fetches the profile again to refresh the counts and follow state. Both
 * handlers read the model field, so they rely on InitializePage having succeeded first.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;
using ZaldeTra.Components;
using ZaldeTra.Models;
using Microcharts;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZaldeTra.Forms
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ViewUserPage : ContentPage
    {
        /// <summary>
        /// Set only by InitializePage after a non-null fetch and null until then, yet both event
        /// handlers dereference it.
        /// </summary>
        private ViewUserModel model;

        public ViewUserPage()
        {
            this.InitializeComponent();

            // These three fairway images are embedded resources loaded from the assembly that
            // holds ViewUserProfilePage, so their sources are set here in code.
            ImageDriveLeft.Source = ImageSource.FromResource("ZaldeTra.Resources.Images.drive_left.png", typeof(ViewUserProfilePage).GetTypeInfo().Assembly);
            ImageDriveHit.Source = ImageSource.FromResource("ZaldeTra.Resources.Images.drive_hit.png", typeof(ViewUserProfilePage).GetTypeInfo().Assembly);
            ImageDriveRight.Source = ImageSource.FromResource("ZaldeTra.Resources.Images.drive_right.png", typeof(ViewUserProfilePage).GetTypeInfo().Assembly);
            
            App.Analytics.LogEvent("view_user_profile");
        }

        /// <summary>
        /// Returns false and leaves the binding context unchanged when the fetch yields null. An
        /// empty string is sent as the token when none is stored.
        /// </summary>
        public async Task<bool> InitializePage(Guid personId)
        {
            var profileDetail = await ApiClient.GetProfileDetail(Preferences.Get("session_token", ""), personId);
            if (profileDetail != null)
            {
                model = new ViewUserModel()
                {
                    UserId = profileDetail.UserInfo.UserId,
                    PortraitKey = profileDetail.UserInfo.PortraitKey,
                    GenderTypeCode = profileDetail.UserInfo.GenderTypeCode,
                    Followers = profileDetail.UserInfo.Followers,
                    Following = profileDetail.UserInfo.Following,
                    IsExisting = profileDetail.IsExisting,
                    IsPending = profileDetail.IsPending,
                    Private = profileDetail.UserInfo.Private,
                    UserInfo = profileDetail.UserInfo,
                    UserStats = profileDetail.UserStats,
                    SelectedEquipment = profileDetail.SelectedEquipment
                };

                // Created even when UserStats is null, so bindings get an empty list rather than
                // null.
                model.CareerStatistics = new List<UserStatistic>();

                // Without stats, the list stays empty and the fairway, chart and putting
                // properties keep their defaults.
                if (profileDetail.UserStats != null)
                {
                    // Each entry is added only when its flag is exactly true, and the order of
                    // these checks is the order shown. The chipping flag controls two entries:
                    // this per-hole chip figure and the up-and-downs figure below.
                    if (profileDetail.UserInfo.ShowStatChipping == true)
                        model.CareerStatistics.Add(new UserStatistic() { Name = ZaldeTra.Resources.Language.chips_per_hole, Value = profileDetail.UserStats.ChipPitchSandDisplay });
                    if (profileDetail.UserInfo.ShowStatStableford == true)
                        model.CareerStatistics.Add(new UserStatistic() { Name = ZaldeTra.Resources.Language.stableford_pts, Value = profileDetail.UserStats.StablefordDisplay });
                    if (profileDetail.UserInfo.ShowStatFairways == true)
                        model.CareerStatistics.Add(new UserStatistic() { Name = ZaldeTra.Resources.Language.fairways, Value = profileDetail.UserStats.FairwaysDisplay });
                    if (profileDetail.UserInfo.ShowStatGIR == true)
                        model.CareerStatistics.Add(new UserStatistic() { Name = ZaldeTra.Resources.Language.gir, Value = profileDetail.UserStats.GreensDisplay });
                    if (profileDetail.UserInfo.ShowStatSandSaves == true)
                        model.CareerStatistics.Add(new UserStatistic() { Name = ZaldeTra.Resources.Language.sand_save_pct, Value = profileDetail.UserStats.SandSavesDisplay });
                    if (profileDetail.UserInfo.ShowStatChipping == true)
                        model.CareerStatistics.Add(new UserStatistic() { Name = ZaldeTra.Resources.Language.up_downs, Value = profileDetail.UserStats.UpAndDownsDisplay });
                    if (profileDetail.UserInfo.ShowStatPenaltys == true)
                        model.CareerStatistics.Add(new UserStatistic() { Name = ZaldeTra.Resources.Language.no_penalty_strokes, Value = profileDetail.UserStats.PenaltyStrokesDisplay });

                    model.ShowStatFairways = profileDetail.UserInfo.ShowStatFairways;
                    model.ShowStatPutts = profileDetail.UserInfo.ShowStatPutts;
                    model.FairwaysLeft = profileDetail.UserStats.FairwaysLeftDisplay;
                    model.FairwaysHit = profileDetail.UserStats.FairwaysHitDisplay;
                    model.FairwaysRight = profileDetail.UserStats.FairwaysRightDisplay;
                    model.FairwaysNotSpecified = profileDetail.UserStats.FairwaysNotSpecifiedDisplay;

                    // Computed once and passed to both charts, so their labels share a size.
                    int chartFontSize = Utilities.GetChartFontSize();
                    // Receives the total score, a label, the value 10, a count for each score
                    // type, unrecorded holes and total holes. The putting chart below follows the
                    // same pattern with 5 and its own counts.
                    model.CareerStatisticsChart = Utilities.GetScoringBreakdownChart(profileDetail.UserStats.TotalScore, ZaldeTra.Resources.Language.avg_score, 10,
                        profileDetail.UserStats.Eagles, profileDetail.UserStats.Birdies, profileDetail.UserStats.Pars, profileDetail.UserStats.Bogeys,
                        profileDetail.UserStats.DoubleBogeys, profileDetail.UserStats.Others, profileDetail.UserStats.NotRecorded, profileDetail.UserStats.TotalHoles, chartFontSize);

                    model.PuttingStatisticsChart = Utilities.GetPuttingBreakdownChart(profileDetail.UserStats.Putts, ZaldeTra.Resources.Language.putts_per_hole, 5,
                        profileDetail.UserStats.PuttsLess2, profileDetail.UserStats.PuttsEqual2, profileDetail.UserStats.PuttsGreater2, profileDetail.UserStats.PuttsHoles, chartFontSize);
                }
                
                // The bound controls show the fetched data only once this assignment runs.
                BindingContext = model;

                return true;
            }

            return false;
        }

        private async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            // Navigation happens only when Utilities returns a user detail. Otherwise the tap does
            // nothing.
            var userDetail = Utilities.GetUserDetail();
            if (userDetail != null)
            {
                App.Effect.KeyboardClick();
                var handicapPage = new HandicapPage() { PersonId = model.UserId };
                await this.Navigation.PushAsync(handicapPage);
            }
        }

        private async void ButtonToggleFollowUser_Clicked(object sender, EventArgs e)
        {
            // Confirmation is asked only when IsFollowing or IsPending is set. Otherwise the
            // request is sent without asking, and answering no returns before any request.
            if (model.IsFollowing || model.IsPending)
            {
                if (!await this.DisplayAlert(ZaldeTra.Resources.Language.unfollow, string.Format(ZaldeTra.Resources.Language.unfollow_are_you_sure, model.Name), ZaldeTra.Resources.Language.yes, ZaldeTra.Resources.Language.no))
                    return;
            }

            var sessionToken = Preferences.Get("session_token", "");

            // Unfollow mirrors IsExisting. An existing relationship is sent as an unfollow, and
            // anything else is sent as a follow.
            var request = new WebApiToggleFollowUserRequest()
            {
                FollowId = model.UserId,
                Unfollow = model.IsExisting
            };

            // The Guid constructor throws FormatException when the stored token is empty or not in
            // GUID form.
            var result = await ApiClient.ToggleFollowUserAsync(new Guid(sessionToken), request);
            if (result != null)
            {
                // The profile is fetched again only when the toggle returns a result. Only the two
                // counts and the two state flags are copied back, and other model fields keep
                // their earlier values.
                var profileDetail = await ApiClient.GetProfileDetail(sessionToken, model.UserId);
                if (profileDetail != null)
                {
                    model.Followers = profileDetail.UserInfo.Followers;
                    model.Following = profileDetail.UserInfo.Following;
                    model.IsExisting = profileDetail.IsExisting;
                    model.IsPending = profileDetail.IsPending;
                }
            }
        }
    }
}
