/*
 * Loads one round's score from the API with the stored session token, turns it into a view model
 * and binds the page to it. The model carries like and comment counts, a list of
 * round-versus-career statistic rows chosen by the player's visibility flags, two breakdown charts
 * and fairway figures. InitializePage must be awaited before the page is shown. It returns false
 * for an empty id or a missing detail, and then never sets BindingContext. The toolbar handlers
 * build the edit and scorecard pages behind an activity popup, and the edit page's ScoreUpdated
 * event sends new detail back through the same binding method. A MessagingCenter subscription
 * keeps the comment count current while other pages add comments.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZaldeTra.Forms
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ViewScorePage : ContentPage
    {
        /// <summary>
        /// Created by InitializePage before the fetch, so it exists even when binding fails; every
        /// handler below reads ScoreId or ScoreDetail from it.
        /// </summary>
        private Models.ViewScoreModel model;

        public ViewScorePage()
        {
            InitializeComponent();
            // The images are embedded resources of this assembly, named by their dotted namespace
            // path.
            ImageDriveLeft.Source = ImageSource.FromResource("ZaldeTra.Resources.Images.drive_left.png", typeof(ViewScorePage).GetTypeInfo().Assembly);
            ImageDriveHit.Source = ImageSource.FromResource("ZaldeTra.Resources.Images.drive_hit.png", typeof(ViewScorePage).GetTypeInfo().Assembly);
            ImageDriveRight.Source = ImageSource.FromResource("ZaldeTra.Resources.Images.drive_right.png", typeof(ViewScorePage).GetTypeInfo().Assembly);
        }

        public async Task<bool> InitializePage(Guid scoreId)
        {
            // An empty id returns false at once, with no network call and no analytics event.
            if (!scoreId.Equals(Guid.Empty))
            {
                model = new Models.ViewScoreModel { ScoreId = scoreId };
                // This needs a stored session_token in GUID form, because the Guid constructor
                // cannot parse the empty default.
                var scoreDetail = await Components.ApiClient.GetScoreAsync(new Guid(Xamarin.Essentials.Preferences.Get("session_token", "")), model.ScoreId);
                // The event is logged once the fetch returns, before it is known whether any
                // detail came back.
                App.Analytics.LogEvent("view_score_page", "score_id", scoreId.ToString());
                return BindScoreDetailToModel(scoreDetail);
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Rebuilds every derived value from scoreDetail. It is called by InitializePage and again
        /// after an edit, and returns false without touching the model when scoreDetail is null.
        /// </summary>
        private bool BindScoreDetailToModel(Models.ScoreDetail scoreDetail)
        {
            if (scoreDetail != null)
            {
                model.ScoreDetail = scoreDetail;
                // The signed-in user's detail, used below both for UserLiked and for deciding
                // whether the edit button stays.
                var userDetail = Components.Utilities.GetUserDetail();

                // Calculate round and like counts and populate model data
                model.RoundStatistics = new List<Models.UserRoundStatistic>();

                // When Likes is null, LikeCount and UserLiked are left as they were: defaults on
                // first bind, earlier values on a rebind.
                if (model.ScoreDetail.Likes != null)
                {
                    model.LikeCount = model.ScoreDetail.Likes.Count();
                    // UserLiked follows whether the signed-in user has a like in the list, also on a
                    // rebind.
                    model.UserLiked = model.ScoreDetail.Likes.Count(l => l.SubmitID == userDetail.UserInfo.UserId) > 0;
                }

                // A null comment list likewise leaves CommentCount unchanged.
                if (model.ScoreDetail.Comments != null)
                {
                    model.CommentCount = model.ScoreDetail.Comments.Count();
                }

                // The score row is always added and always first. Format "0" rounds to a whole
                // number, so a total of 72.4 shows as "72".
                model.RoundStatistics.Add(new Models.UserRoundStatistic() { Name = ZaldeTra.Resources.Language.score, RoundValue = model.ScoreDetail.ScoreInfo.TotalScore.ToString("0"), CareerValue = model.ScoreDetail.UserStats.TotalScoreDisplay });

                // Each further row appears only when its flag is set, and the order of these Adds
                // is the order of rows on screen.
                if (model.ScoreDetail.UserInfo.ShowStatPutts)
                {
                    model.RoundStatistics.Add(new Models.UserRoundStatistic() { Name = ZaldeTra.Resources.Language.putts, RoundValue = model.ScoreDetail.ScoreInfo.PuttsPerHoleDisplay, CareerValue = model.ScoreDetail.UserStats.PuttsDisplay });
                }

                if (model.ScoreDetail.UserInfo.ShowStatChipping)
                {
                    model.RoundStatistics.Add(new Models.UserRoundStatistic() { Name = ZaldeTra.Resources.Language.chips_per_hole, RoundValue = model.ScoreDetail.ScoreInfo.ChipPitchSandPerHoleDisplay, CareerValue = model.ScoreDetail.UserStats.ChipPitchSandDisplay });
                }

                if (model.ScoreDetail.UserInfo.ShowStatStableford)
                {
                    model.RoundStatistics.Add(new Models.UserRoundStatistic() { Name = ZaldeTra.Resources.Language.stableford_pts, RoundValue = model.ScoreDetail.ScoreInfo.TotalPoints.ToString("0"), CareerValue = model.ScoreDetail.UserStats.StablefordDisplay });
                }

                if (model.ScoreDetail.UserInfo.ShowStatFairways)
                {
                    model.RoundStatistics.Add(new Models.UserRoundStatistic() { Name = ZaldeTra.Resources.Language.fairways, RoundValue = model.ScoreDetail.ScoreInfo.Fairways.ToString("0"), CareerValue = model.ScoreDetail.UserStats.FairwaysDisplay });
                }

                if (model.ScoreDetail.UserInfo.ShowStatGIR)
                {
                    model.RoundStatistics.Add(new Models.UserRoundStatistic() { Name = ZaldeTra.Resources.Language.gir, RoundValue = model.ScoreDetail.ScoreInfo.Greens.ToString("0"), CareerValue = model.ScoreDetail.UserStats.GreensDisplay });
                }

                if (model.ScoreDetail.UserInfo.ShowStatSandSaves)
                {
                    model.RoundStatistics.Add(new Models.UserRoundStatistic() { Name = ZaldeTra.Resources.Language.sand_save_pct, RoundValue = model.ScoreDetail.ScoreInfo.SandSavesDisplay, CareerValue = model.ScoreDetail.UserStats.SandSavesDisplay });
                }

                // ShowStatChipping gates two rows, chips per hole earlier and up-and-downs here,
                // so turning it on adds two rows.
                if (model.ScoreDetail.UserInfo.ShowStatChipping)
                {
                    model.RoundStatistics.Add(new Models.UserRoundStatistic() { Name = ZaldeTra.Resources.Language.up_downs, RoundValue = model.ScoreDetail.ScoreInfo.UpAndDowns.ToString("0"), CareerValue = model.ScoreDetail.UserStats.UpAndDownsDisplay });
                }

                if (model.ScoreDetail.UserInfo.ShowStatPenaltys)
                {
                    model.RoundStatistics.Add(new Models.UserRoundStatistic() { Name = ZaldeTra.Resources.Language.no_penalty_strokes, RoundValue = model.ScoreDetail.ScoreInfo.PenaltyStrokes.ToString("0"), CareerValue = model.ScoreDetail.UserStats.PenaltyStrokesDisplay });
                }

                // Generate charts
                int fontSize = Components.Utilities.GetChartFontSize();
                // The 10 is the font size for the chart's top label, while fontSize sets the rest.
                // The per-category hole counts are measured against TotalHoles.
                model.RoundScoringChart = Components.Utilities.GetScoringBreakdownChart(
                    model.ScoreDetail.ScoreInfo.TotalScore, ZaldeTra.Resources.Language.score, 10, // use a bigger top font size as there are fewer entries
                    model.ScoreDetail.ScoreInfo.Eagles, model.ScoreDetail.ScoreInfo.Birdies,
                    model.ScoreDetail.ScoreInfo.Pars, model.ScoreDetail.ScoreInfo.Bogeys,
                    model.ScoreDetail.ScoreInfo.DoubleBogeys, model.ScoreDetail.ScoreInfo.Others,
                    model.ScoreDetail.ScoreInfo.NotRecorded, model.ScoreDetail.ScoreInfo.TotalHoles, fontSize);
                // Only the scoring chart has its HoleText cleared; the putting chart keeps
                // whatever GetPuttingBreakdownChart sets.
                model.RoundScoringChart.HoleText = null;

                // Putting is split into holes with fewer than two, exactly two and more than two
                // putts.
                model.RoundPuttingChart = Components.Utilities.GetPuttingBreakdownChart(
                    model.ScoreDetail.ScoreInfo.TotalPutts, ZaldeTra.Resources.Language.putts_per_hole, 10, // use a bigger top font size as there are fewer entries
                    model.ScoreDetail.ScoreInfo.PuttsLess2, model.ScoreDetail.ScoreInfo.PuttsEqual2, model.ScoreDetail.ScoreInfo.PuttsGreater2,
                    model.ScoreDetail.ScoreInfo.TotalHoles, fontSize);

                // The flags are copied onto the model so the XAML can show or hide the putting and
                // fairway sections.
                model.ShowStatPutts = model.ScoreDetail.UserInfo.ShowStatPutts;
                model.ShowStatFairways = model.ScoreDetail.UserInfo.ShowStatFairways;
                // These are display values taken straight from the score info, with no formatting
                // done here.
                model.FairwaysLeft = model.ScoreDetail.ScoreInfo.FairwaysLeftDisplay;
                model.FairwaysHit = model.ScoreDetail.ScoreInfo.FairwaysHitDisplay;
                model.FairwaysRight = model.ScoreDetail.ScoreInfo.FairwaysRightDisplay;
                model.FairwaysNotSpecified = model.ScoreDetail.ScoreInfo.FairwaysNotSpecifiedDisplay;

                // Toolbar
                if (model.ScoreDetail.ScoreInfo.ScoreTypeCode != "FL")
                {
                    // Any score type other than "FL" loses both the scorecard and edit buttons. On
                    // a rebind the items may already be gone, and Remove then has nothing to
                    // remove.
                    ToolbarItems.Remove(ToolbarItemScorecard);
                    ToolbarItems.Remove(ToolbarItemEditScore);
                }
                else if (userDetail.UserInfo.UserId != model.ScoreDetail.UserInfo.UserId)
                {
                    // An "FL" round keeps its scorecard for everyone but keeps editing only for
                    // the round's owner.
                    ToolbarItems.Remove(ToolbarItemEditScore);
                }

                // Bind to comment updates
                MessagingCenter.Subscribe<Messages.NewsFeedCommentUpdateMessage>(this, "NewsFeedCommentUpdate", (message) =>
                {
                    // Update comment count if message is for this view score page
                    if (message.RoundID == model.ScoreId)
                    {
                        // Only the count changes here; the page holds no comment list to reload.
                        model.CommentCount = message.CommentCount;
                    }
                });

                // The binding context is set last, once rows, charts and flags are all in place.
                BindingContext = this.model;

                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Runs when the edit page raises ScoreUpdated. The bind's result is ignored, so a null
        /// detail leaves the old data. BindingContext is already this same model, so
        /// RaiseAllProperties is what makes the bindings show the new values.
        /// </summary>
        private void ViewScorePage_ScoreUpdated(object sender, Models.ScoreDetail scoreDetail)
        {
            BindScoreDetailToModel(scoreDetail);
            model.RaiseAllProperties();
        }

        private async void ToolbarItemEditScore_Clicked(object sender, EventArgs e)
        {
            // The activity popup covers the build and stays up until the push below completes. It
            // is popped whether or not the page initialized.
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(new ActivityModalPage(), true);

            var editScorePage = new Forms.EditScorePage();
            // The handler is attached before the page is pushed, so any update made there comes
            // back to ViewScorePage_ScoreUpdated.
            editScorePage.ScoreUpdated += ViewScorePage_ScoreUpdated;
            // The edit page initializes synchronously from the detail already loaded; nothing is
            // fetched again here.
            var initialized = editScorePage.InitializePage(model.ScoreDetail);
            if (initialized)
            {
                await Navigation.PushAsync(editScorePage);
            }

            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync(true);
        }

        private async void ToolbarItemScorecard_Clicked(object sender, EventArgs e)
        {
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(new ActivityModalPage(), true);

            var scorecardPage = new Forms.ViewScorecardPage();
            // The scorecard page also works from the loaded detail and is pushed only when it
            // accepts it.
            var initialized = scorecardPage.InitializePage(model.ScoreDetail);
            if (initialized)
            {
                await Navigation.PushAsync(scorecardPage);
            }

            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync(true);
        }

        private async void btnLikeScore_Clicked(object sender, EventArgs e)
        {
            var userDetail = Components.Utilities.GetUserDetail();
            if (userDetail != null)
            {
                // The owner of the round cannot like it; the same button opens the list of who
                // liked it instead.
                if (model.ScoreDetail.ScoreInfo.PersonId == userDetail.UserInfo.UserId)
                {
                    // Display Likes
                    var likesPage = new LikesPage();
                    likesPage.RoundId = model.ScoreId;
                    await Navigation.PushAsync(likesPage);
                }
                else
                {
                    var sessionToken = Xamarin.Essentials.Preferences.Get("session_token", "");
                    // With no stored token the tap does nothing.
                    if (!string.IsNullOrEmpty(sessionToken))
                    {
                        var response = await Components.ApiClient.ToggleLikeAsync(new Guid(sessionToken), model.ScoreDetail.ScoreInfo.RoundId);
                        // The counts come from the server's reply rather than a local increment,
                        // and a null reply leaves them unchanged.
                        if (response != null)
                        {
                            model.LikeCount = response.LikeCount;
                            model.UserLiked = response.UserLiked;
                        }
                    }
                }
            }
        }

        private async void btnViewComments_Clicked(object sender, EventArgs e)
        {
            var commentsPage = new CommentsPage();
            // The comments page gets ScoreId, the same id that comment update messages are matched
            // against in the subscription above.
            commentsPage.RoundId = model.ScoreId;
            await Navigation.PushAsync(commentsPage);
        }

        private async void CachedImageView_Tapped(object sender, EventArgs e)
        {
            // The full photo opens as a popup modal over this page rather than as a pushed
            // navigation page.
            var viewImagePage = new ViewImageModalPage(model.NormalBackgroundPhotoUri);
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(viewImagePage, true);
        }
    }
}
