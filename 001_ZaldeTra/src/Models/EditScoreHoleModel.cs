/*
 * Backs the editor for a single hole: the hole being edited, the player's score and stats, scores
 * and putts for up to three partners, flags that choose which inputs are shown, and the club
 * choices. Each editable value lives in a private backing member, and its setter raises
 * PropertyChanged for itself and for each derived property that reads it, such as an icon and
 * label pair or a net score. Coded values for match result, fairway, green in regulation and sand
 * save become a colored font icon and a localized label through parallel switches. Net scores and
 * Stableford points come from static helpers on EditScoreHolePage, fed by ScoreHole, TotalHoles,
 * HandicapList and a handicap. The Show flags, handicaps and hole data are plain properties that
 * raise nothing, so they need to be set before a view reads the model and before SetEquipment is
 * called.
 */
using ZaldeTra.Components;
using ZaldeTra.Resources;
using System.Collections.Generic;
using System.ComponentModel;
using Xamarin.Forms;

namespace ZaldeTra.Models
{
    public class EditScoreHoleModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Supplies Par for ParNumber and StablefordPointsTitle, and Handicap for every net score.
        /// While it is null, ParNumber has no number and each net score is null.
        /// </summary>
        public ScoreListItem ScoreHole { get; set; }

        /// <summary>
        /// Passed unchanged to Calculate_NetScore together with TotalHoles; nothing in this class
        /// reads it directly.
        /// </summary>
        public List<int> HandicapList { get; set; }

        public StablefordFormat StablefordInfo { get; set; }

        public int TotalHoles { get; set; }

        /// <summary>
        /// Handicap used for the main player's net score inside StablefordPointsTitle. Changing it
        /// raises no notification, so the title only refreshes on the next Score change.
        /// </summary>
        public int? CourseHandicap { get; set; }

        /// <summary>
        /// Partner handicaps feed Player2NetScore to Player4NetScore. As with CourseHandicap, a
        /// change here is not announced until that partner's score is set again.
        /// </summary>
        public int? Player2Handicap { get; set; }
        public int? Player3Handicap { get; set; }
        public int? Player4Handicap { get; set; }

        #region Editable Scoring Fields

        /// <summary>
        /// Backing members are private auto-properties. Public setters write them and raise
        /// notifications, and the derived getters below read them directly.
        /// </summary>
        private int? _score { get; set; }
        private int? _matchresult { get; set; }
        private int? _putts { get; set; }
        private int _fairway { get; set; }
        private int _greeninreg { get; set; }
        private int? _drivedistance { get; set; }
        private int? _firstputtdistance { get; set; }
        private int? _chips { get; set; }
        private int _sandsave { get; set; }
        private int? _penaltys { get; set; }

        private string _player2name { get; set; }
        private int? _player2score { get; set; }
        private int? _player2putts { get; set; }

        private string _player3name { get; set; }
        private int? _player3score { get; set; }
        private int? _player3putts { get; set; }

        private string _player4name { get; set; }
        private int? _player4score { get; set; }
        private int? _player4putts { get; set; }

        private bool _drivevisible { get; set; }
        private bool _approachvisible { get; set; }
        #endregion

        #region Editable Scoring Visibility Fields

        /// <summary>
        /// These flags and ScoreTitle raise no PropertyChanged, so a change after a view has read
        /// them is not announced.
        /// </summary>
        public string ScoreTitle { get; set; }
        public bool ShowScore { get; set; }
        public bool ShowMatchResult { get; set; }
        public bool ShowPutts { get; set; }
        public bool ShowFairway { get; set; }
        public bool ShowGreenInRegulation { get; set; }
        public bool ShowDriveDistance { get; set; }
        public bool ShowDriveClub { get; set; }
        public bool ShowApproachClub { get; set; }
        public bool ShowPuttDistance { get; set; }
        public bool ShowChipping { get; set; }
        public bool ShowSandSaves { get; set; }
        public bool ShowPenalties { get; set; }
        public bool ShowPlayer2 { get; set; }
        public bool ShowPlayer3 { get; set; }
        public bool ShowPlayer4 { get; set; }
        public int? Value { get; set; }
        #endregion

        #region Editable Scoring Properties

        /// <summary>
        /// SetEquipment replaces this list and announces the change. Assigning it directly raises
        /// nothing.
        /// </summary>
        public List<EditScoreEquipmentModel> Equipment { get; set; }
        
        public int? Score
        {
            get
            {
                return _score;
            }
            set
            {
                _score = value;
                // The title computes a net score from _score, so without this event the shown
                // points would stay stale after the score is edited.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Score)));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(StablefordPointsTitle)));
            }
        }

        public int? MatchResult
        {
            get
            {
                return _matchresult;
            }
            set
            {
                // Codes are -1 lost, 0 tie and 1 won. Null or any other value gives a null icon
                // and an empty label.
                _matchresult = value;

                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(MatchResult)));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(MatchResultIcon)));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(MatchResultLabel)));
            }
        }

        public FontImageSource MatchResultIcon
        {
            get
            {
                // A new FontImageSource is built on each read. Its cases must stay in step with
                // those in MatchResultLabel.
                switch (_matchresult)
                {
                    case -1:
                        return new FontImageSource { Glyph = "\uf057", FontFamily = "FA", Size = 44, Color = Color.Red };
                    case 0:
                        return new FontImageSource { Glyph = "\uf058", FontFamily = "FA", Size = 44, Color = Color.LightGray };
                    case 1:
                        return new FontImageSource { Glyph = "\uf058", FontFamily = "FA", Size = 44, Color = Color.Green };
                    default:
                        return null;
                }
            }
        }

        public string MatchResultLabel
        {
            get
            {
                switch (_matchresult)
                {
                    case -1:
                        return Language.lost;
                    case 0:
                        return Language.tie;
                    case 1:
                        return Language.won;
                    default:
                        return "";
                }
            }
        }

        public int? Putts
        {
            get
            {
                return _putts;
            }
            set
            {
                _putts = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Putts)));
            }
        }

        /// <summary>
        /// Fairway is a non-nullable int, so a new model reads 0, which is shown as a miss.
        /// </summary>
        public int Fairway
        {
            get
            {
                return _fairway;
            }
            set
            {
                // Codes are 0 miss, 1 hit, 2 left and 3 right. Only a hit gets a green icon, and
                // every other mapped code is red. An unmapped value gives a null icon and an empty
                // label.
                _fairway = value;

                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Fairway)));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(FairwayIcon)));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(FairwayLabel)));
            }
        }

        public FontImageSource FairwayIcon
        {
            get
            {
                switch (_fairway)
                {
                    case 0:
                        return new FontImageSource { Glyph = "\uf057", FontFamily = "FA", Size = 44, Color = Color.Red };
                    case 1:
                        return new FontImageSource { Glyph = "\uf058", FontFamily = "FA", Size = 44, Color = Color.Green };
                    case 2:
                        return new FontImageSource { Glyph = "\uf060", FontFamily = "FA", Size = 44, Color = Color.Red };
                    case 3:
                        return new FontImageSource { Glyph = "\uf061", FontFamily = "FA", Size = 44, Color = Color.Red };
                    default:
                        return null;
                }
            }
        }

        public string FairwayLabel
        {
            get
            {
                switch (_fairway)
                {
                    case 0:
                        return Language.miss;
                    case 1:
                        return Language.hit;
                    case 2:
                        return Language.left;
                    case 3:
                        return Language.right;
                    default:
                        return "";
                }
            }
        }

        /// <summary>
        /// Like Fairway, this defaults to 0, which means miss.
        /// </summary>
        public int GreenInReg
        {
            get
            {
                return _greeninreg;
            }
            set
            {
                // Only 0 and 1 are mapped. For example, a value of 2 produces a null icon and an
                // empty label.
                _greeninreg = value;

                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(GreenInReg)));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(GreenInRegIcon)));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(GreenInRegLabel)));
            }
        }

        public FontImageSource GreenInRegIcon
        {
            get
            {
                switch (_greeninreg)
                {
                    case 0:
                        return new FontImageSource { Glyph = "\uf057", FontFamily = "FA", Size = 44, Color = Color.Red };
                    case 1:
                        return new FontImageSource { Glyph = "\uf058", FontFamily = "FA", Size = 44, Color = Color.Green };
                    default:
                        return null;
                }
            }
        }

        public string GreenInRegLabel
        {
            get
            {
                switch (_greeninreg)
                {
                    case 0:
                        return Language.miss;
                    case 1:
                        return Language.hit;
                    default:
                        return "";
                }
            }
        }

        public int? DriveDistance
        {
            get
            {
                return _drivedistance;
            }
            set
            {
                _drivedistance = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(DriveDistance)));
            }
        }

        public int? FirstPuttDistance
        {
            get
            {
                return _firstputtdistance;
            }
            set
            {
                _firstputtdistance = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(FirstPuttDistance)));
            }
        }

        public int? Chips
        {
            get
            {
                return _chips;
            }
            set
            {
                _chips = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Chips)));
            }
        }

        public int SandSave
        {
            get
            {
                return _sandsave;
            }
            set
            {
                // Codes are 0 none (light gray), 1 miss (red) and 2 hit (green). Because the
                // member defaults to 0, a new model shows none here, whereas a default fairway or
                // green reads as a miss.
                _sandsave = value;

                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SandSave)));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SandSaveIcon)));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SandSaveLabel)));
            }
        }

        public FontImageSource SandSaveIcon
        {
            get
            {
                switch (_sandsave)
                {
                    case 0:
                        return new FontImageSource { Glyph = "\uf058", FontFamily = "FA", Size = 44, Color = Color.LightGray};
                    case 1:
                        return new FontImageSource { Glyph = "\uf057", FontFamily = "FA", Size = 44, Color = Color.Red };
                    case 2:
                        return new FontImageSource { Glyph = "\uf058", FontFamily = "FA", Size = 44, Color = Color.Green };
                    default:
                        return null;
                }
            }
        }

        public string SandSaveLabel
        {
            get
            {
                switch (_sandsave)
                {
                    case 0:
                        return Language.none;
                    case 1:
                        return Language.miss;
                    case 2:
                        return Language.hit;
                    default:
                        return "";
                }
            }
        }

        public int? Penaltys
        {
            get
            {
                return _penaltys;
            }
            set
            {
                _penaltys = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Penaltys)));
            }
        }

        /// <summary>
        /// This section is for the Partner Scoring.
        /// </summary>

        public string Player2Name
        {
            // Player2 to Player4 repeat the same pattern. Each score setter also raises the
            // matching net score, but putts and names affect nothing else.
            get
            { return _player2name; }
            set
            {
                _player2name = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Player2Name)));
            }
        }
        public int? Player2Score
        {
            get
            {
                return _player2score;
            }
            set
            {
                // Keeps Player2NetScore in step with the gross score. Changing Player2Handicap or
                // ScoreHole does not refresh it.
                _player2score = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Player2Score)));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Player2NetScore)));
            }
        }

        public int? Player2Putts
        {
            get
            {
                return _player2putts;
            }
            set
            {
                _player2putts = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Player2Putts)));
            }
        }


        public string Player3Name
        {
            get
            { return _player3name; }
            set
            {
                _player3name = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Player3Name)));
            }
        }
        public int? Player3Score
        {
            get
            {
                return _player3score;
            }
            set
            {
                _player3score = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Player3Score)));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Player3NetScore)));
            }
        }

        public int? Player3Putts
        {
            get
            {
                return _player3putts;
            }
            set
            {
                _player3putts = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Player3Putts)));
            }
        }


        public string Player4Name
        {
            get
            { return _player4name; }
            set
            {
                _player4name = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Player4Name)));
            }
        }
        public int? Player4Score
        {
            get
            {
                return _player4score;
            }
            set
            {
                _player4score = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Player4Score)));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Player4NetScore)));
            }
        }

        public int? Player4Putts
        {
            get
            {
                return _player4putts;
            }
            set
            {
                _player4putts = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Player4Putts)));
            }
        }

        /// <summary>
        /// For a par of 4 this gives the localized par word, a space and 4. When ScoreHole is null,
        /// string.Format renders the null value as empty, leaving only the word and the trailing
        /// space.
        /// </summary>
        public string ParNumber => string.Format("{0} {1}", Language.par, ScoreHole?.Par);

        /// <summary>
        /// Stableford points for the net of the score being edited, as SaveScore will store them.
        /// </summary>
        public string StablefordPointsTitle => StablefordInfo == null ? "" : string.Format("{0} {1}", Forms.EditScoreHolePage.Get_StablefordPoints(StablefordInfo, ScoreHole?.Par ?? 0, NetScore(_score, CourseHandicap) ?? 0), Language.stableford_pts);

        /// <summary>
        /// Each is null until that player's score is entered or while ScoreHole is missing;
        /// otherwise NetScore computes it from the partner's own handicap.
        /// </summary>
        public int? Player2NetScore => NetScore(_player2score, Player2Handicap);
        public int? Player3NetScore => NetScore(_player3score, Player3Handicap);
        public int? Player4NetScore => NetScore(_player4score, Player4Handicap);

        public bool ShowEquipment
        {
            get
            {
                // True when either club picker is shown. It is derived on every read and raises no
                // notification.
                if (ShowDriveClub || ShowApproachClub)
                { return true; }
                else
                { return false; }
            }
        }

        #endregion

        #region Methods

        private int? NetScore(int? score, int? courseHandicap)
        {
            // A temporary ScoreListItem carrying only the hole's Handicap and the given gross
            // score lets the helper compute any player's net score without touching
            // ScoreHole.Score. The (int?)null cast gives both branches of the conditional one
            // type. StablefordPointsTitle turns a null result into 0.
            return score == null || ScoreHole == null ? (int?)null : Forms.EditScoreHolePage.Calculate_NetScore(courseHandicap, TotalHoles, new ScoreListItem { Handicap = ScoreHole.Handicap, Score = score }, HandicapList);
        }

        public void SetEquipment(List<SelectedEquipmentItem> userEquipment)
        {
            // The list starts with a none entry of Value 0 so that a club can be cleared, and the
            // user's items follow in the order given.
            Equipment = new List<EditScoreEquipmentModel>
            {
                new EditScoreEquipmentModel { ImageUri = null, Description = Language.none, Manufacturer = "", Value = 0, ShowDriveClub = ShowDriveClub, ShowApproachClub  = ShowApproachClub },
            };

            // A null userEquipment leaves only the none entry.
            if (userEquipment != null)
            {
                foreach (var eq in userEquipment)
                {
                    // Deleted items are skipped. Value takes EqIndex, and Manufacturer takes
                    // BusinessName.
                    if (eq.Deleted == false)
                    {
                        // The Show flags are copied at this moment, so later changes to
                        // ShowDriveClub or ShowApproachClub reach these items only when
                        // SetEquipment runs again.
                        Equipment.Add(new EditScoreEquipmentModel { ImageUri = eq.ImageUri, Description = eq.Description, Manufacturer = eq.BusinessName, Value = eq.EqIndex, ShowDriveClub = ShowDriveClub, ShowApproachClub = ShowApproachClub });
                    }
                }
            }

            // Raised once after the whole list is built, because List<T> does not report its own
            // changes. Items added to Equipment later will not notify a view.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Equipment)));
        }

        #endregion
    }
}
