/*
 * Lets the user edit one hole of a round: the score, match result, per-hole stats and other
 * players' scores. InitializePage must run first and return true. It builds an EditScoreHoleModel
 * from the user's settings, the round's ScoreInformation and the hole, then makes that model the
 * binding context. The button and picker handlers change that shared model in place. Saving copies
 * the model back into the same ScoreListItem, works out the net score and Stableford points with
 * the static calculation methods, pops the page and raises ScoreUpdated with the updated hole.
 */
using ZaldeTra.Models;
using ZaldeTra.Resources;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZaldeTra.Forms
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EditScoreHolePage : ContentPage
    {
        /// <summary>
        /// Stays null until InitializePage sets it, and every event handler dereferences it without
        /// a check.
        /// </summary>
        private EditScoreHoleModel model;
        /// <summary>
        /// Raised only after a save and after the page has been popped. It carries the
        /// ScoreListItem that was passed to InitializePage, now changed in place.
        /// </summary>
        public event System.EventHandler<ScoreListItem> ScoreUpdated;

        public EditScoreHolePage()
        {
            InitializeComponent();
            // The club list is built in code. Its items come from the binding context's Equipment
            // property and each item is drawn with LoadClubTemplate, so the list only fills once
            // InitializePage assigns the binding context.
            ContentViewEquipment.Content = new StackLayout();
            ContentViewEquipment.Content.SetBinding(BindableLayout.ItemsSourceProperty, "Equipment");
            BindableLayout.SetItemTemplate(ContentViewEquipment.Content, new DataTemplate(LoadClubTemplate));
        }

        #region Initialization

        /// <summary>
        /// Returns false and leaves the binding context unset if userDetail, scoreInfo or scoreHole
        /// is null. The model is still created when only scoreHole is null.
        /// </summary>
        public bool InitializePage(UserDetail userDetail, ScoreInformation scoreInfo, ScoreListItem scoreHole)
        {
            if (userDetail != null && scoreInfo != null)
            {
                model = new EditScoreHoleModel();
                model.ScoreHole = scoreHole;
                // The list comes from every hole in the round and is sorted ascending.
                // GetStrokeAdjustment needs this ordering to decide which holes receive an extra
                // stroke.
                model.HandicapList = GetHandicapList(scoreInfo.Scores);
                model.TotalHoles = scoreInfo.TotalHoles;
                model.CourseHandicap = scoreInfo.CourseHandicap;
                model.StablefordInfo = userDetail.StablefordInfo;

                if (scoreHole != null)
                {
                    model.ScoreTitle = string.Format("{0} - {1}{2}", Language.edit_score, Language.hole_number, scoreHole.HoleNumber);

                    // "ST" shows the score entry and "MP" shows the match result. Any other code
                    // shows neither.
                    if (scoreInfo.PlayTypeCode == "ST")
                    {
                        model.ShowScore = true;
                    }
                    else if (scoreInfo.PlayTypeCode == "MP")
                    {
                        model.ShowMatchResult = true;
                    }

                    model.ShowPutts = userDetail.UserInfo.ShowStatPutts;
                    model.ShowFairway = userDetail.UserInfo.ShowStatFairways;
                    model.ShowGreenInRegulation = userDetail.UserInfo.ShowStatGIR;
                    model.ShowDriveDistance = userDetail.UserInfo.ShowStatDriveDistance;
                    model.ShowDriveClub = userDetail.UserInfo.ShowStatDriveClub;
                    model.ShowApproachClub = userDetail.UserInfo.ShowStatApproachClub;
                    model.ShowPuttDistance = userDetail.UserInfo.ShowStatPuttDistance;
                    model.ShowChipping = userDetail.UserInfo.ShowStatChipping;
                    model.ShowSandSaves = userDetail.UserInfo.ShowStatSandSaves;
                    model.ShowPenalties = userDetail.UserInfo.ShowStatPenaltys;

                    // A par 3 has no fairway or drive to record, so these stats are hidden
                    // whatever the user has set.
                    if (scoreHole.Par == 3)
                    {
                        model.ShowFairway = false;
                        model.ShowDriveClub = false;
                        model.ShowDriveDistance = false;
                    }

                    model.SetEquipment(userDetail.SelectedEquipment);

                    // The drive and approach flags are copied onto each club item so that every
                    // item carries its own visibility flags.
                    if(model.Equipment != null)
                    {
                        foreach(var equipment in model.Equipment)
                        {
                            equipment.ShowDriveClub = model.ShowDriveClub;
                            equipment.ShowApproachClub = model.ShowApproachClub;
                        }
                    }

                    if (!string.IsNullOrEmpty(scoreInfo.Player2Name))
                    {
                        model.Player2Name = scoreInfo.Player2Name;
                        model.Player2Handicap = Convert.ToInt32(scoreInfo.Player2Handicap);
                        model.ShowPlayer2 = true;
                    }

                    if (!string.IsNullOrEmpty(scoreInfo.Player3Name))
                    {
                        model.Player3Name = scoreInfo.Player3Name;
                        model.Player3Handicap = Convert.ToInt32(scoreInfo.Player3Handicap);
                        model.ShowPlayer3 = true;
                    }

                    if (!string.IsNullOrEmpty(scoreInfo.Player4Name))
                    {
                        model.Player4Name = scoreInfo.Player4Name;
                        model.Player4Handicap = Convert.ToInt32(scoreInfo.Player4Handicap);
                        model.ShowPlayer4 = true;
                    }

                    // A hole not yet entered starts at par (0 when par is unknown), two putts and
                    // zero for the other stats. Each other player also starts at par with two
                    // putts.
                    if (!scoreHole.Entered)
                    {
                        model.Score = scoreHole.Par ?? 0;
                        model.MatchResult = 0;
                        model.Putts = 2;
                        model.Fairway = 0;
                        model.GreenInReg = 0;
                        model.SandSave = 0;
                        // Drive distance is read from the hole even when it has not been entered.
                        model.DriveDistance = scoreHole.DriveDistance;
                        model.FirstPuttDistance = 0;
                        model.Chips = 0;
                        model.Penaltys = 0;

                        model.Player2Name = scoreInfo.Player2Name;
                        model.Player2Score = scoreHole.Par ?? 0;
                        model.Player2Putts = 2;

                        model.Player3Name = scoreInfo.Player3Name;
                        model.Player3Score = scoreHole.Par ?? 0;
                        model.Player3Putts = 2;

                        model.Player4Name = scoreInfo.Player4Name;
                        model.Player4Score = scoreHole.Par ?? 0;
                        model.Player4Putts = 2;
                    }
                    else
                    {
                        model.Score = scoreHole.Score;
                        model.MatchResult = scoreHole.Match;
                        model.Putts = scoreHole.Putts;
                        model.Fairway = scoreHole.Fairway;
                        model.GreenInReg = scoreHole.Green;

                        // Restores the saved clubs by matching the stored club value. Only the
                        // first matching item is marked, and no item is marked when none matches.
                        if(model.Equipment != null)
                        {
                            var driveEquipment = model.Equipment.FirstOrDefault(e => e.Value == scoreHole.DriveClub);

                            if(driveEquipment != null)
                            {
                                driveEquipment.IsDrive = true;
                            }

                            var approachEquipment = model.Equipment.FirstOrDefault(e => e.Value == scoreHole.ApproachClub);

                            if (approachEquipment != null)
                            {
                                approachEquipment.IsApproach = true;
                            }
                        }

                        model.DriveDistance = scoreHole.DriveDistance;
                        model.FirstPuttDistance = scoreHole.PuttDistance;
                        model.Chips = scoreHole.ChipPitchSand;
                        model.SandSave = scoreHole.SandSave;
                        model.Penaltys = scoreHole.PenaltyStrokes;
                        model.Player2Score = scoreHole.Player2Score;
                        model.Player2Putts = scoreHole.Player2Putts;
                        model.Player3Score = scoreHole.Player3Score;
                        model.Player3Putts = scoreHole.Player3Putts;
                        model.Player4Score = scoreHole.Player4Score;
                        model.Player4Putts = scoreHole.Player4Putts;
                    }

                    this.BindingContext = model;
                    return true;
                }
            }

            return false;
        }
        #endregion

        #region Events

        /// <summary>
        /// Caps each count so at least one stroke is left over. A null score counts as 20 and the
        /// caps never go below 0. For example, score 5, putts 2 and chips 1 give a putts max of 4,
        /// a chips max of 5-2-1 = 2 and a penalties max of 5-2-1-1 = 1.
        /// </summary>
        private void NumberPickers_OnValueChanged(object sender, System.EventArgs e)
        {
            NumberPickerPutts.MaximumValue = Math.Max((model.Score ?? 20) - 1, 0);
            NumberPickerChipShots.MaximumValue = Math.Max(((model.Score ?? 20) - (model.Putts ?? 0)) - 1, 0);
            NumberPickerPenalties.MaximumValue = Math.Max((((model.Score ?? 20) - (model.Putts ?? 0)) - (model.Chips ?? 0)) - 1, 0);
            NumberPickerPlayer2Putts.MaximumValue = Math.Max((model.Player2Score ?? 20) - 1, 0);
            NumberPickerPlayer3Putts.MaximumValue = Math.Max((model.Player3Score ?? 20) - 1, 0);
            NumberPickerPlayer4Putts.MaximumValue = Math.Max((model.Player4Score ?? 20) - 1, 0);
        }

        /// <summary>
        /// Each click moves the code on: 0, 1, 2, 3, then back to 0.
        /// </summary>
        private void ButtonFairway_Clicked(object sender, System.EventArgs e)
        {
            model.Fairway++;

            if (model.Fairway > 3)
            {
                model.Fairway = 0;
            }
        }

        /// <summary>
        /// Switches between 0 and 1.
        /// </summary>
        private void ButtonGreenInRegulation_Clicked(object sender, System.EventArgs e)
        {
            model.GreenInReg++;

            if (model.GreenInReg > 1)
            {
                model.GreenInReg = 0;
            }
        }

        /// <summary>
        /// Cycles through 0, 1, 2 and back to 0.
        /// </summary>
        private void ButtonSandSave_Clicked(object sender, System.EventArgs e)
        {
            model.SandSave++;

            if (model.SandSave > 2)
            {
                model.SandSave = 0;
            }
        }

        /// <summary>
        /// Cycles through -1, 0, 1 and back to -1.
        /// </summary>
        private void ButtonMatchResult_Clicked(object sender, EventArgs e)
        {
            model.MatchResult++;

            if (model.MatchResult > 1)
            {
                model.MatchResult = -1;
            }
        }

        private void ButtonSave_Clicked(object sender, System.EventArgs e)
        {
            SaveScore();
        }

        /// <summary>
        /// Does nothing if the model has no hole. The model is written into the hole before the
        /// points are worked out, because Calculate_NetScore reads the hole's updated Score.
        /// </summary>
        private async void SaveScore()
        {
            if(model.ScoreHole != null)
            {
                model.ScoreHole.Score = model.Score;
                model.ScoreHole.Match = model.MatchResult.GetValueOrDefault();
                model.ScoreHole.Putts = model.Putts;
                model.ScoreHole.Fairway = model.Fairway;
                model.ScoreHole.Green = model.GreenInReg;
                // Both clubs are reset to 0 first, so a save with no club marked stores 0 rather
                // than the old value.
                model.ScoreHole.DriveClub = 0;
                model.ScoreHole.ApproachClub = 0;
                model.ScoreHole.DriveDistance = model.DriveDistance;

                if (model.Equipment != null)
                {
                    // If several items are marked, only the first one is saved.
                    var driveEquipment = model.Equipment.FirstOrDefault(e => e.IsDrive);

                    if (driveEquipment != null)
                    {
                        model.ScoreHole.DriveClub = driveEquipment.Value;
                    }

                    var approachEquipment = model.Equipment.FirstOrDefault(e => e.IsApproach);

                    if (approachEquipment != null)
                    {
                        model.ScoreHole.ApproachClub = approachEquipment.Value;
                    }
                }

                model.ScoreHole.PuttDistance = model.FirstPuttDistance;
                model.ScoreHole.ChipPitchSand = model.Chips;
                model.ScoreHole.SandSave = model.SandSave;
                model.ScoreHole.PenaltyStrokes = model.Penaltys;

                // A hidden player's score and putts are not written, so the values already on the
                // hole stay as they were.
                if (model.ShowPlayer2)
                {
                    model.ScoreHole.Player2Score = model.Player2Score;
                    model.ScoreHole.Player2Putts = model.Player2Putts;
                }

                if (model.ShowPlayer3)
                {
                    model.ScoreHole.Player3Score = model.Player3Score;
                    model.ScoreHole.Player3Putts = model.Player3Putts;
                }

                if (model.ShowPlayer4)
                {
                    model.ScoreHole.Player4Score = model.Player4Score;
                    model.ScoreHole.Player4Putts = model.Player4Putts;
                }

                var netScore = EditScoreHolePage.Calculate_NetScore(model.CourseHandicap, model.TotalHoles, model.ScoreHole, model.HandicapList);
                model.ScoreHole.StablefordPoints = EditScoreHolePage.Get_StablefordPoints(model.StablefordInfo, model.ScoreHole.Par.GetValueOrDefault(), netScore);
                model.ScoreHole.Entered = true;

                // The page is popped before ScoreUpdated is raised, so subscribers run after
                // navigation has finished.
                await Navigation.PopAsync();

                if (ScoreUpdated != null)
                {
                    ScoreUpdated(this, model.ScoreHole);
                }
            }
        }

        #endregion

        #region Calcs

        /// <summary>
        /// A hole with no handicap adds 0 to the list. A null scores list gives an empty list.
        /// </summary>
        public static System.Collections.Generic.List<int> GetHandicapList(System.Collections.Generic.List<ScoreListItem> scores)
        {
            var handicaps = new System.Collections.Generic.List<int>();

            if (scores != null)
            {
                foreach (var scoreHole in scores)
                {
                    handicaps.Add(scoreHole.Handicap.GetValueOrDefault());
                }
            }

            return handicaps.OrderBy(h => h).ToList();
        }
        /// <summary>
        /// Net score is the gross score minus the handicap strokes for this hole, never below 0. No
        /// strokes are taken if the course handicap or the hole's handicap is null, and a null
        /// score counts as 0.
        /// </summary>
        public static int Calculate_NetScore(int? courseHandicap, int totalHoles, ScoreListItem holeScore, System.Collections.Generic.List<int> handicapList)
        {
            var strokeAdjustment = 0;

            if (courseHandicap != null)
            {
                if (holeScore.Handicap != null)
                {
                    strokeAdjustment = GetStrokeAdjustment(courseHandicap.Value, totalHoles, holeScore.Handicap.Value, handicapList);
                }
            }

            return Math.Max(0, holeScore.Score.GetValueOrDefault() - strokeAdjustment);
        }
        /// <summary>
        /// Every hole gets courseHandicap / totalHoles strokes, and the remainder goes to the
        /// lowest-handicap holes. For example, handicap 22 over 18 holes gives 1 stroke each with a
        /// remainder of 4. In the sorted list 1..18 the value at index 4 is 5, so holes 1 to 4 get
        /// 2 strokes. A totalHoles of 0 throws DivideByZeroException.
        /// </summary>
        public static int GetStrokeAdjustment(int courseHandicap, int totalHoles, int handicap, System.Collections.Generic.List<int> handicapList)
        {
            var strokeAdjustment = 0;

            strokeAdjustment += courseHandicap / totalHoles;

            // For a negative course handicap, C# division and remainder truncate toward zero. The
            // remainder is then not positive, so no extra stroke is added.
            var overflow = courseHandicap % totalHoles;

            if (overflow > 0)
            {
                if (overflow <= handicapList.Count)
                {
                    // The index equals the remainder, so the cut-off is the (remainder+1)th
                    // smallest handicap. Holes strictly below it get the extra stroke, which hands
                    // out exactly remainder strokes when the handicaps are distinct.
                    if (handicap < handicapList[overflow])
                    {
                        strokeAdjustment++;
                    }
                }
            }

            return strokeAdjustment;
        }

        /// <summary>
        /// Maps net score relative to par onto the points in the format. A null format or a par of
        /// 0 gives 0 points. For example, par 4 with net 3 gives -1, which returns Birdie, and any
        /// result of 2 or more over par returns Other.
        /// </summary>
        public static int Get_StablefordPoints(StablefordFormat format, int par, int adjustedScore)
        {
            if (format == null || par == 0)
            {
                return 0;
            }
            else
            {
                var scoreDiff = adjustedScore - par;

                if (scoreDiff <= -4)
                {
                    return format.TripleEagle;
                }
                else if (scoreDiff <= -3)
                {
                    return format.DoubleEagle;
                }
                else if (scoreDiff == -2)
                {
                    return format.Eagle;
                }
                else if (scoreDiff == -1)
                {
                    return format.Birdie;
                }
                else if (scoreDiff == 0)
                {
                    return format.Par;
                }
                else if (scoreDiff == 1)
                {
                    return format.Bogey;
                }
                else
                {
                    return format.Other;
                }
            }
        }

        #endregion
    }
}
