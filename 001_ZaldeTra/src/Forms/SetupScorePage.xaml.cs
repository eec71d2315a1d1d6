/*
 * Builds the pre-round setup screen for a golf course and turns the user's choices into a stored
 * scoring record before moving on to the GPS page. InitializePage must be called first: it fills
 * one SetupScoreModel from the course detail, the signed-in user and saved preferences, and binds
 * it to the page. Taps and radio-button events then change selections on that model, with popups
 * for entering a custom tee rating and for picking partners from the user's following list. On
 * save, SetupScoreInformation turns the model into a ScoreInformation, which is stored as JSON in
 * SQLite, and the GPS page replaces this page on the navigation stack. Preferences carry the
 * chosen hole type, play type and partners into the next visit.
 */
using ZaldeTra.Components;
using ZaldeTra.Models;
using ZaldeTra.Resources;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Services;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZaldeTra.Forms
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SetupScorePage : ContentPage
    {
        /// <summary>
        /// Set by InitializePage and bound as the page's BindingContext; every handler reads and
        /// changes this one instance, so the handlers depend on InitializePage having returned true
        /// first.
        /// </summary>
        private SetupScoreModel model;
        /// <summary>
        /// Cache filled by the first successful fetch in LoadPlayerLookupModal, holding only people
        /// with a handicap, ordered by name. It stays null when there was no user detail or no
        /// result, so the next lookup fetches again.
        /// </summary>
        private List<FollowingItem> following;
        /// <summary>
        /// The custom tee row being edited; ShowCustomTeeDialog sets it and
        /// SetupScorePage_CustomTeeUpdated writes the popup's result into it.
        /// </summary>
        private TeeRatingItem customEditRatingItem = null;

        public SetupScorePage()
        {
            InitializeComponent();
            // Templates are attached after InitializeComponent, which is what creates the named
            // layouts these calls use.
            BindableLayout.SetItemTemplate(ListViewHolesPlayed, CreateHolesPlayedItemTemplate());
            BindableLayout.SetItemTemplate(ListViewTypeOfPlay, CreateTypeOfPlayItemTemplate());
            BindableLayout.SetItemTemplate(ListViewTees, CreateTeeTemplate());
        }

        /// <summary>
        /// Returns false and leaves the page unbound when courseDetail is null; otherwise builds a
        /// fresh model, binds it and returns true, so callers should check the result before
        /// showing the page.
        /// </summary>
        public bool InitializePage(CourseDetail courseDetail)
        {
            if (courseDetail != null)
            {
                model = new SetupScoreModel();
                model.CourseId = courseDetail.CourseId;
                model.Course = courseDetail;
                model.CourseName = courseDetail.Information.CourseName;
                model.CourseCity = courseDetail.Information.City;
                model.CourseRegion = courseDetail.Information.RegionName;
                model.PortraitKey = courseDetail.Information.PortraitKey;
                model.GhinScoreType = "A";

                UserDetail user = Utilities.GetUserDetail();
                if (user != null)
                {
                    model.Handicap = user.UserInfo.Handicap;
                    model.HandicapMode = user.UserInfo.HandicapMode;
                    // Partner fields are switched on only for a license level above zero; with no
                    // user detail, or at level zero, ShowAdditionalPlayers is not set here.
                    if (user.UserInfo.LicenseLevel > 0)
                    {
                        model.ShowAdditionalPlayers = true;
                    } 
                }

                var holeTypeCode = "";
                model.HolesPlayed = new List<SelectListItem>();
                // Courses with more than nine holes offer 18, 18 reversed, front 9 and back 9;
                // others offer nine played once or twice. The code saved from the last round
                // preselects a row. If it is not among these options, for example "F9" saved on a
                // nine-hole course, no row starts selected and Save stops until one is picked.
                if (courseDetail.Information.Holes > 9)
                {
                    holeTypeCode = Preferences.Get("score_hole_type_code", "18");
                    model.HolesPlayed.Add(new SelectListItem() { Text = ZaldeTra.Resources.Language.holes_18, Value = "18", IsSelected = holeTypeCode == "18" });
                    model.HolesPlayed.Add(new SelectListItem() { Text = ZaldeTra.Resources.Language.holes_18r, Value = "18R", IsSelected = holeTypeCode == "18R" });
                    model.HolesPlayed.Add(new SelectListItem() { Text = ZaldeTra.Resources.Language.holes_9_front, Value = "F9", IsSelected = holeTypeCode == "F9" });
                    model.HolesPlayed.Add(new SelectListItem() { Text = ZaldeTra.Resources.Language.holes_9_back, Value = "B9", IsSelected = holeTypeCode == "B9" });
                }
                else
                {
                    holeTypeCode = Preferences.Get("score_hole_type_code", "9O");
                    model.HolesPlayed.Add(new SelectListItem() { Text = ZaldeTra.Resources.Language.holes_9_once, Value = "9O", IsSelected = holeTypeCode == "9O" });
                    model.HolesPlayed.Add(new SelectListItem() { Text = ZaldeTra.Resources.Language.holes_9_twice, Value = "9T", IsSelected = holeTypeCode == "9T" });
                }

                // Stroke play is preselected when no play type was saved.
                var playTypeCode = Preferences.Get("score_play_type_code", "ST");
                model.TypeOfPlay = new List<SelectListItem>();
                model.TypeOfPlay.Add(new SelectListItem() { Text = ZaldeTra.Resources.Language.stroke_play, Value = "ST", IsSelected = playTypeCode == "ST" });
                model.TypeOfPlay.Add(new SelectListItem() { Text = ZaldeTra.Resources.Language.match_play, Value = "MP", IsSelected = playTypeCode == "MP" });

                model.Tees = new List<TeeRatingItem>();
                // Every real tee starts out showing the rating segment that matches the
                // preselected hole type, for example the back-nine figures for "B9".
                TeeRatingItem.TeeRatingDisplay currentDisplay = GetTeeDisplayType(holeTypeCode);
                if (courseDetail.CourseRatings != null)
                {
                    // Sorted by gender code and then by full-round course rating, both descending,
                    // so within each gender the highest-rated tee comes first.
                    foreach (CourseRatingEntry tee in courseDetail.CourseRatings.OrderByDescending(c => c.GenderTypeCode).ThenByDescending(n => n.TCR))
                    {
                        model.Tees.Add(new TeeRatingItem()
                        {
                            Display = currentDisplay,
                            TeeName = tee.TeeName,
                            GenderTypeCode = tee.GenderTypeCode,
                            TCR = tee.TCR,
                            TSL = tee.TSL,
                            F9CR = tee.F9CR,
                            F9SL = tee.F9SL,
                            B9CR = tee.B9CR,
                            B9SL = tee.B9SL
                        });
                    }
                }
                // The custom row always comes last and carries no ratings until the custom tee
                // popup fills them in.
                model.Tees.Add(new TeeRatingItem() { Display = TeeRatingItem.TeeRatingDisplay.total, TeeName = ZaldeTra.Resources.Language.custom_tee, IsCustom = true });

                // One try covers all three partners. A stored handicap that is empty or does not
                // parse as a double in the current culture leaves that partner without one.
                try
                {
                    model.Player2Name = Preferences.Get("player_2_name", "");
                    if (!String.IsNullOrEmpty(model.Player2Name))
                    {
                        model.Player2Handicap = double.TryParse(Preferences.Get("player_2_handicap", ""), out double handicap2) ? handicap2 : (double?)null;
                    }
                    model.Player3Name = Preferences.Get("player_3_name", "");
                    if (!String.IsNullOrEmpty(model.Player3Name))
                    {
                        model.Player3Handicap = double.TryParse(Preferences.Get("player_3_handicap", ""), out double handicap3) ? handicap3 : (double?)null;
                    }
                    model.Player4Name = Preferences.Get("player_4_name", "");
                    if (!String.IsNullOrEmpty(model.Player4Name))
                    {
                        model.Player4Handicap = double.TryParse(Preferences.Get("player_4_handicap", ""), out double handicap4) ? handicap4 : (double?)null;
                    }
                }
                catch
                {
                    // do nothing
                }


                BindingContext = model;

                return true;
            }

            return false;
        }

        /// <summary>
        /// Saving is stopped outright when no hole type is selected. A missing tee only asks for
        /// confirmation, and Cancel ends the save with nothing written.
        /// </summary>
        private async void btnSave_Clicked(object sender, EventArgs e)
        {
            bool doSubmit = true;
            if (model.HolesPlayed != null)
            {
                // Any count above zero passes here; SetupScoreInformation then uses the first
                // selected row.
                if (model.HolesPlayed.Where(h => h.IsSelected == true).Count() == 0)
                {
                    await DisplayAlert(ZaldeTra.Resources.Language.submit, ZaldeTra.Resources.Language.holes_played_not_selected, ZaldeTra.Resources.Language.ok);
                    return;
                }
            }

            if (model.Tees != null)
            {
                if (model.Tees.Where(t => t.IsSelected == true).Count() == 0)
                {
                    doSubmit = await DisplayAlert(ZaldeTra.Resources.Language.submit, ZaldeTra.Resources.Language.empty_tee_submit_anyways, ZaldeTra.Resources.Language._continue, ZaldeTra.Resources.Language.cancel);
                }
            }

            if (doSubmit)
            {
                // This activity popup stays up during the work below and is popped at the end on
                // both the success and the error path.
                await PopupNavigation.Instance.PushAsync(new ActivityModalPage());
                PlayerHandicapControl.Focus();
                PlayerHandicapControl.Unfocus();

                // Null only when no user detail is available, which leads to the error alert
                // instead of saving.
                ScoreInformation scoreInfo = SetupScoreInformation();
                if (scoreInfo != null)
                {
                    // The whole ScoreInformation is kept as one JSON string in a record keyed by
                    // the fixed value "current_score".
                    ScoreDBRecord scoreRecord = new ScoreDBRecord()
                    {
                        ScoreKey = "current_score",
                        ScoreDate = DateTime.Now,
                        ScoreInfo = JsonConvert.SerializeObject(scoreInfo),
                        CourseName = model.CourseName,
                    };

                    // The GPS page starts at hole 1, and the chosen hole and play types become the
                    // codes InitializePage preselects next time.
                    Preferences.Set("gps_current_hole", 1);
                    Preferences.Set("score_play_type_code", scoreInfo.PlayTypeCode);
                    Preferences.Set("score_hole_type_code", scoreInfo.HoleTypeCode);
                    using (SQLiteConnection conn = new SQLiteConnection(App.DB_PATH))
                    {
                        // CreateTable runs before the insert so the table exists on first use.
                        conn.CreateTable<ScoreDBRecord>();
                        conn.InsertOrReplace(scoreRecord);

                        GpsPage gpsPage = new GpsPage();
                        gpsPage.InitializePage(model.Course);

                        // Taken before the push, this is the page on top right now; removing it
                        // after the GPS page is pushed means going back from GPS skips this setup
                        // screen.
                        var page = Navigation.NavigationStack.Last();

                        await Navigation.PushAsync(gpsPage);

                        Navigation.RemovePage(page);
                    }
                }
                else
                {
                    await DisplayAlert(ZaldeTra.Resources.Language.error, "An unexpected problem occurred while initializing scoring!", "OK");
                }

                await PopupNavigation.Instance.PopAsync(true);
            }
        }

        /// <summary>
        /// Copies the model into a new ScoreInformation and returns null when there is no user
        /// detail. When nothing is selected the hole type falls back to "18" and the play type to
        /// "ST"; the score type is always "FL".
        /// </summary>
        private ScoreInformation SetupScoreInformation()
        {
            UserDetail user = Utilities.GetUserDetail();
            if (user != null)
            {
                ScoreInformation scoreInfo = new ScoreInformation();
                scoreInfo.PersonId = user.UserInfo.UserId;
                scoreInfo.CourseId = model.CourseId;
                scoreInfo.CourseName = model.CourseName;
                scoreInfo.CourseCity = model.CourseCity;
                scoreInfo.CourseRegion = model.CourseRegion;
                scoreInfo.PortraitKey = model.PortraitKey;
                scoreInfo.RoundDate = DateTime.Now;
                scoreInfo.HoleTypeCode = "18";
                scoreInfo.PlayTypeCode = "ST";
                scoreInfo.ScoreTypeCode = "FL";
                scoreInfo.GhinScoreType = model.GhinScoreType;

                if (model.HolesPlayed != null)
                {
                    var item = model.HolesPlayed.FirstOrDefault(e => e.IsSelected == true);
                    if (item != null)
                    {
                        scoreInfo.HoleTypeCode = item.Value;
                    }
                }

                if (model.TypeOfPlay != null)
                {
                    var item = model.TypeOfPlay.FirstOrDefault(e => e.IsSelected == true);
                    if (item != null)
                    {
                        scoreInfo.PlayTypeCode = item.Value;
                    }
                }

                // With no selected tee the name is the localised "none" label, the colour comes
                // from an empty name and no rating or slope is set.
                scoreInfo.TeeName = ZaldeTra.Resources.Language.none;
                scoreInfo.ColorCode = Utilities.GetColorCodeFromName("");
                if (model.Tees != null)
                {
                    var item = model.Tees.FirstOrDefault(e => e.IsSelected == true);
                    if (item != null)
                    {
                        scoreInfo.TeeName = item.TeeName;
                        scoreInfo.ColorCode = Utilities.GetColorCodeFromName(item.TeeName);
                        // The rating segment follows the hole type, matching GetTeeDisplayType:
                        // full-round figures for 18, 18R and 9T, front-nine for F9 and 9O,
                        // back-nine for B9. Any other code leaves rating and slope unset.
                        if (scoreInfo.HoleTypeCode == "18" || scoreInfo.HoleTypeCode == "18R" || scoreInfo.HoleTypeCode == "9T")
                        {
                            scoreInfo.CourseRating = item.TCR;
                            scoreInfo.Slope = item.TSL;
                        }
                        else if (scoreInfo.HoleTypeCode == "F9" || scoreInfo.HoleTypeCode == "9O")
                        {
                            scoreInfo.CourseRating = item.F9CR;
                            scoreInfo.Slope = item.F9SL;
                        }
                        else if (scoreInfo.HoleTypeCode == "B9")
                        {
                            scoreInfo.CourseRating = item.B9CR;
                            scoreInfo.Slope = item.B9SL;
                        }
                    }
                }

                // Only 9O, F9 and B9 give nine entries; every other code, including 18R and 9T,
                // gives eighteen.
                int holes = 18;
                scoreInfo.Scores = new List<ScoreListItem>();
                if (scoreInfo.HoleTypeCode == "9O" || scoreInfo.HoleTypeCode == "F9" || scoreInfo.HoleTypeCode == "B9")
                {
                    holes = 9;
                }

                // i is the playing order, stored as HoleOrder, and holeNumber is the course hole.
                // Examples: "18R" maps i=1 to hole 10 and i=10 to hole 1; "9T" maps i=10 to hole
                // 1, so the nine holes are played twice; "B9" maps i=1..9 to holes 10..18.
                for (int i = 1; i <= holes; i++)
                {
                    var holeNumber = i;
                    if (scoreInfo.HoleTypeCode == "B9")
                    {
                        holeNumber = i + 9;
                    }
                    else if (scoreInfo.HoleTypeCode == "18R")
                    {
                        if (i <= 9)
                        {
                            holeNumber = i + 9;
                        }
                        else if (i > 9)
                        {
                            holeNumber = i - 9;
                        }
                    }
                    else if (scoreInfo.HoleTypeCode == "9T" && i > 9)
                    {
                        holeNumber = i - 9;
                    }

                    // A hole missing from HoleDetails is skipped, so Scores can hold fewer entries
                    // than the hole count; par and stroke index come from the men's values.
                    HoleDetailItem detail = model.Course.HoleDetails.FirstOrDefault(h => h.HoleNumber == holeNumber);
                    if (detail != null)
                    {
                        scoreInfo.Scores.Add(new ScoreListItem()
                        {
                            HoleNumber = holeNumber,
                            Par = detail != null ? detail.MensPar : 0,
                            Handicap = detail != null ? detail.MensHandicap : 0,
                            HoleOrder = i
                        });
                    }
                }

                // Called only after hole type, rating and slope are on scoreInfo, so anything it
                // reads from there already reflects the chosen tee and holes. Without a handicap,
                // HandicapEligible and CourseHandicap are not set here.
                if (model.Handicap.HasValue)
                {
                    scoreInfo.HandicapEligible = true;
                    scoreInfo.CourseHandicap = Utilities.Calculate_CourseHandicap(model.Handicap, scoreInfo);
                }

                // Group scoring turns on when any of players 2 to 4 has a name. Each named partner
                // is saved to preferences for the next setup, and an empty name clears both saved
                // values. A missing handicap is written as an empty string by the nullable
                // ToString, which InitializePage's TryParse reads back as no handicap.
                if (model.ShowAdditionalPlayers)
                {
                    scoreInfo.GroupScoring = false;

                    if (!String.IsNullOrEmpty(model.Player2Name))
                    {
                        scoreInfo.GroupScoring = true;
                        scoreInfo.Player2Name = model.Player2Name;
                        if (model.Player2Handicap.HasValue)
                        {
                            scoreInfo.Player2Handicap = Utilities.Calculate_CourseHandicap(model.Player2Handicap, scoreInfo);
                        }
                        Preferences.Set("player_2_name", model.Player2Name);
                        Preferences.Set("player_2_handicap", model.Player2Handicap.ToString());
                    }
                    else
                    {
                        Preferences.Set("player_2_name", "");
                        Preferences.Set("player_2_handicap", "");
                    }

                    if (!String.IsNullOrEmpty(model.Player3Name))
                    {
                        scoreInfo.GroupScoring = true;
                        scoreInfo.Player3Name = model.Player3Name;
                        if (model.Player3Handicap.HasValue)
                        {
                            scoreInfo.Player3Handicap = Utilities.Calculate_CourseHandicap(model.Player3Handicap, scoreInfo);
                        }
                        Preferences.Set("player_3_name", model.Player3Name);
                        Preferences.Set("player_3_handicap", model.Player3Handicap.ToString());
                    }
                    else
                    {
                        Preferences.Set("player_3_name", "");
                        Preferences.Set("player_3_handicap", "");
                    }

                    if (!String.IsNullOrEmpty(model.Player4Name))
                    {
                        scoreInfo.GroupScoring = true;
                        scoreInfo.Player4Name = model.Player4Name;
                        if (model.Player4Handicap.HasValue)
                        {
                            scoreInfo.Player4Handicap = Utilities.Calculate_CourseHandicap(model.Player4Handicap, scoreInfo);
                        }
                        Preferences.Set("player_4_name", model.Player4Name);
                        Preferences.Set("player_4_handicap", model.Player4Handicap.ToString());
                    }
                    else
                    {
                        Preferences.Set("player_4_name", "");
                        Preferences.Set("player_4_handicap", "");
                    }
                }
                else
                {
                    // With partners hidden the score gets blank partner fields, but the saved
                    // partner preferences are left as they were.
                    scoreInfo.GroupScoring = false;
                    scoreInfo.Player2Name = String.Empty;
                    scoreInfo.Player2Handicap = 0;
                    scoreInfo.Player3Name = String.Empty;
                    scoreInfo.Player3Handicap = 0;
                    scoreInfo.Player4Name = String.Empty;
                    scoreInfo.Player4Handicap = 0;
                }

                return scoreInfo;
            }
            return null;
        }

        // TEE RATINGS
        private void TeeRadioButton_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            // Only selecting the custom row does anything here; selecting a real tee, or any
            // deselection, is ignored.
            TeeRatingItem item = (TeeRatingItem)((RadioButton)sender).BindingContext;
            if (item != null)
            {
                if (item.IsSelected)
                {
                    if (item.IsCustom)
                    {
                        ShowCustomTeeDialog(item);
                    }
                }
            }
        }

        private void TeeGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            // The tapped row's item arrives as the tap's parameter, and marking it selected is all
            // the tap does.
            TeeRatingItem item = (TeeRatingItem)((TappedEventArgs)e).Parameter;
            if (item != null)
            {
                item.IsSelected = true;
            }
        }

        /// <summary>
        /// A result copies its single rating and slope into all three segments, so the custom tee
        /// rates the same for any hole type. A null result deselects the custom row. Nothing
        /// happens if no row is being edited.
        /// </summary>
        private void SetupScorePage_CustomTeeUpdated(object sender, CustomTeeModalPageResult customTee)
        {
            if (customEditRatingItem != null)
            {
                if (customTee != null)
                {
                    customEditRatingItem.TeeName = customTee.TeeName;
                    customEditRatingItem.TCR = customTee.CourseRating;
                    customEditRatingItem.TSL = customTee.Slope;
                    customEditRatingItem.F9CR = customTee.CourseRating;
                    customEditRatingItem.F9SL = customTee.Slope;
                    customEditRatingItem.B9CR = customTee.CourseRating;
                    customEditRatingItem.B9SL = customTee.Slope;
                }
                else
                {
                    customEditRatingItem.IsSelected = false;
                }
            }
        }

        private async void ShowCustomTeeDialog(TeeRatingItem ratingItem)
        {
            customEditRatingItem = ratingItem;

            CustomTeeModalPage modalPageCustomTee = new CustomTeeModalPage();
            modalPageCustomTee.CustomTeeUpdated += SetupScorePage_CustomTeeUpdated;
            // Values are prefilled only after an earlier edit has renamed the row away from the
            // default custom label.
            if (ratingItem.TeeName != ZaldeTra.Resources.Language.custom_tee)
            {
                modalPageCustomTee.PopulateValues(customEditRatingItem.TeeName, customEditRatingItem.TCR, customEditRatingItem.TSL);
            }
            await PopupNavigation.Instance.PushAsync(modalPageCustomTee);
        }

        // HOLES PLAYED
        private void HolesPlayedRadioButton_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            SelectListItem item = (SelectListItem)((RadioButton)sender).BindingContext;
            if (item != null)
            {
                if (item.IsSelected)
                {
                    // Changing the hole type switches every tee row, the custom one included, to
                    // the rating segment for that type.
                    var display = GetTeeDisplayType(item.Value);

                    foreach (var tee in model.Tees)
                    {
                        tee.Display = display;
                    }
                }
            }
        }

        private void HolesPlayedGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            SelectListItem listItem = (SelectListItem)((TappedEventArgs)e).Parameter;
            if (listItem != null)
            {
                listItem.IsSelected = true;
            }
        }

        // TYPE OF PLAY
        private void TypeOfPlayGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            SelectListItem listItem = (SelectListItem)((TappedEventArgs)e).Parameter;
            if (listItem != null)
            {
                listItem.IsSelected = true;
            }
        }

        // ADDITIONAL PLAYERS

        private void SetupScorePage_LookupPlayerUpdated(object sender, LookupPlayerModalPageResult lookupPlayer)
        {
            if (lookupPlayer != null)
            {
                // Player numbers other than 2, 3 and 4 change no slot, though UpdatePlayers still
                // runs.
                switch (lookupPlayer.PlayerNumber)
                {
                    case 2:
                        model.Player2Name = lookupPlayer.Name;
                        model.Player2Handicap = lookupPlayer.Handicap;
                        break;
                    case 3:
                        model.Player3Name = lookupPlayer.Name;
                        model.Player3Handicap = lookupPlayer.Handicap;
                        break;
                    case 4:
                        model.Player4Name = lookupPlayer.Name;
                        model.Player4Handicap = lookupPlayer.Handicap;
                        break;
                }
                model.UpdatePlayers();
            }
        }

        /// <summary>
        /// Each partner slot has its own lookup button, and the number passed here routes the
        /// popup's result back to that slot.
        /// </summary>
        private void ImageButtonLookupPlayer2_Clicked(object sender, EventArgs e)
        {
            LoadPlayerLookupModal(2);
        }

        private void ImageButtonClearPlayer2_Clicked(object sender, EventArgs e)
        {
            model.ClearPlayer2();
        }

        private void ImageButtonLookupPlayer3_Clicked(object sender, EventArgs e)
        {
            LoadPlayerLookupModal(3);
        }

        private void ImageButtonClearPlayer3_Clicked(object sender, EventArgs e)
        {
            model.ClearPlayer3();
        }

        private void ImageButtonLookupPlayer4_Clicked(object sender, EventArgs e)
        {
            LoadPlayerLookupModal(4);
        }

        private void ImageButtonClearPlayer4_Clicked(object sender, EventArgs e)
        {
            model.ClearPlayer4();
        }

        /// <summary>
        /// Shows the activity popup while the following list is loaded, which happens only while
        /// the cache is still null. The list and player number go to the lookup page, and then the
        /// activity popup is swapped for it. The choice comes back through
        /// SetupScorePage_LookupPlayerUpdated.
        /// </summary>
        private async void LoadPlayerLookupModal(int playerNumber)
        {
            await PopupNavigation.Instance.PushAsync(new ActivityModalPage());

            if (following == null)
            {
                UserDetail user = Utilities.GetUserDetail();
                if (user != null)
                {
                    var followersResult = await ApiClient.GetFollowersAsync(new System.Guid(Preferences.Get("session_token", "")), user.UserInfo.UserId);
                    if (followersResult != null)
                    {
                        following = followersResult.Following.Where(f => f.Handicap != null).OrderBy(f => f.PersonName).ToList();
                    }
                }
            }

            LookupPlayerModalPage lookupPlayerPage = new LookupPlayerModalPage();
            lookupPlayerPage.PlayerSelected += SetupScorePage_LookupPlayerUpdated;
            await lookupPlayerPage.LoadPlayers(following, playerNumber);

            await PopupNavigation.Instance.PopAsync(true);
            await PopupNavigation.Instance.PushAsync(lookupPlayerPage);
        }

        /// <summary>
        /// "B9" maps to the back-nine display and "F9" or "9O" to the front; every other code, such
        /// as "18", "18R" or "9T", maps to the full-round display.
        /// </summary>
        private TeeRatingItem.TeeRatingDisplay GetTeeDisplayType(string holeTypeCode)
        {
            if (holeTypeCode == "B9")
            {
                return TeeRatingItem.TeeRatingDisplay.back;
            }
            else if (holeTypeCode == "F9" || holeTypeCode == "9O")
            {
                return TeeRatingItem.TeeRatingDisplay.front;
            }
            else return TeeRatingItem.TeeRatingDisplay.total;
        }
    }
}
