/*
 * Loads the signed-in user's game-analysis settings, sends them to the web API on request, and
 * shows a popup chart for a selected scoring row. Each time the page appears, Refresh_Page builds
 * a new model from the user info and the stored session token, restores the last report, course
 * and period from Preferences, and binds it. The submit handler reads the same model field, so it
 * works on whatever the latest refresh produced.
 */
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZaldeTra.Components;
using ZaldeTra.Models;
using ZaldeTra.Resources;
using Rg.Plugins.Popup.Services;

namespace ZaldeTra.Forms
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GameAnalysisPage : ContentPage
    {
        GameAnalysisModel model;
        public GameAnalysisPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            Refresh_Page();
        }

        private async void Refresh_Page()
        {
            UserDetail userDetail = Utilities.GetUserDetail();
            if (userDetail != null)
            {
                // The field is replaced before the token is checked, so even when loading is
                // skipped it holds a new, unpopulated model.
                model = new GameAnalysisModel();
                string sessionToken = Preferences.Get("session_token", "");
                // Each appearance builds a fresh model. An empty or malformed stored token skips
                // the load.
                if (!Guid.TryParse(sessionToken, out Guid token))
                    return;
                await model.PopulateFromUserInfo(token, userDetail.UserInfo);
                // These are restored after PopulateFromUserInfo, so they override anything that
                // call set for the three properties; the first run uses scoring_summary, an empty
                // course and last_10.
                model.Report = Preferences.Get("game_analysis_report", "scoring_summary");
                model.Course = Preferences.Get("game_analysis_course", "");
                model.Period = Preferences.Get("game_analysis_period", "last_10");
                // Binding happens only after the model is fully filled.
                BindingContext = model;
            }
        }

        private async void ToolbarItemSubmitAnalysis_Clicked(object sender, EventArgs e)
        {
            string sessionToken = Preferences.Get("session_token", "");
            if (!string.IsNullOrEmpty(sessionToken))
            {
                WebApiGameAnalysisResponse gameAnalysisResponse = await ApiClient.GetGameAnalysisAsync(new Guid(sessionToken), 
                    model.PersonId, model.Report, model.Course, model.Period);
                // Selections are saved as defaults only after a non-null response, so a failed
                // request leaves the previous defaults in place.
                if (gameAnalysisResponse != null)
                {
                    Preferences.Set("game_analysis_report", model.Report);
                    Preferences.Set("game_analysis_course", model.Course);
                    Preferences.Set("game_analysis_period", model.Period);

                    // Other report types leave ScoreTotals unchanged.
                    if (model.Report == "scoring_summary")
                    {
                        model.ScoreTotals = gameAnalysisResponse.ScoreTotals;
                    }
                }
            }
        }
        private async void lvScoringSummary_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            ScoringTotals scoringTotals = (ScoringTotals)e.SelectedItem;
            // A cleared selection raises the event with a null item, which this check ignores.
            if (scoringTotals != null)
            {
                int fontSize = Utilities.GetChartFontSize();
                ScoringSummaryModalModel scoringSummaryModalModel = new ScoringSummaryModalModel
                {
                    Stats = scoringTotals,
                    ScoringBreakdownChart = Utilities.GetScoringBreakdownChart((float)scoringTotals.TotalScore,
                                            Language.avg_score, 10, scoringTotals.Eagles, scoringTotals.Birdies, scoringTotals.Pars,
                                            scoringTotals.Bogeys, scoringTotals.DoubleBogeys, scoringTotals.Others, scoringTotals.NotRecorded,
                                            scoringTotals.Holes, fontSize)
                };

                ScoringSummaryModalPage scoringSummaryModalPage = new ScoringSummaryModalPage
                {
                    BindingContext = scoringSummaryModalModel
                };
                // The popup gets a fresh model built from the tapped row each time.
                await PopupNavigation.Instance.PushAsync(scoringSummaryModalPage, true);
            }
        }
    }
}
