/*
 * Models one round for detail display. ScoreDetail bundles the round, the player, their stats,
 * equipment, comments and likes, and ScoreInformation holds the round totals plus per-hole
 * ScoreListItem rows. Most extra members of ScoreInformation are read-only display properties,
 * computed afresh on each get from the stored counts. They hand number formatting to
 * Utilities.FormatStat and colours to other Utilities helpers. Course, commenter and liker
 * portraits are built by appending a key to the PortraitPath setting, so that setting must be
 * loaded before those getters run.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using ZaldeTra.Components;

using Xamarin.Forms;
using Newtonsoft.Json;

namespace ZaldeTra.Models
{
    /// <summary>
    /// Nothing links these lists to ScoreInfo or to each other, so whoever builds the object must
    /// fill every member it will read.
    /// </summary>
    public class ScoreDetail
    {
        public ScoreInformation ScoreInfo { get; set; }
        public UserInformation UserInfo { get; set; }
        public StatisticsItem UserStats { get; set; }
        public List<SelectedEquipmentItem> SelectedEquipment { get; set; }
        public List<ScoreComment> Comments { get; set; }
        public List<ScoreLike> Likes { get; set; }
    }

    /// <summary>
    /// Holes and HoleTypeCode are stored separately: the per-hole display stats use Holes as their
    /// base, while TotalHoles is derived only from HoleTypeCode, so the two can disagree.
    /// </summary>
    public class ScoreInformation
    {
        public Guid RoundId { get; set; }
        public Guid PersonId { get; set; }
        public Guid CourseId { get; set; }
        public Guid TeeId { get; set; }
        public string CourseName { get; set; }
        public string CourseCity { get; set; }
        public string CourseRegion { get; set; }
        public string PortraitKey { get; set; }
        public DateTime RoundDate { get; set; }
        public string HoleTypeCode { get; set; }
        public string HoleTypeName { get; set; }
        public string ScoreTypeCode { get; set; }
        public string ScoreTypeName { get; set; }
        public string PlayTypeCode { get; set; }
        public string PlayTypeName { get; set; }
        public int Front9Score { get; set; }
        public int Back9Score { get; set; }
        public int TotalScore { get; set; }
        public int Front9AdjScore { get; set; }
        public int Back9AdjScore { get; set; }
        public int TotalAdjScore { get; set; }
        public int TotalPutts { get; set; }
        public int PuttsLess2 { get; set; }
        public int PuttsEqual2 { get; set; }
        public int PuttsGreater2 { get; set; }
        public int TotalChipPitchSand { get; set; }
        public int Fairways { get; set; }
        public int FairwayLeft { get; set; }
        public int FairwayRight { get; set; }
        public int FairwayHoles { get; set; }
        public int Greens { get; set; }
        public int SandSaves { get; set; }
        public int SandSaveAttempts { get; set; }
        public int UpAndDowns { get; set; }
        public int PenaltyStrokes { get; set; }
        public int Eagles { get; set; }
        public int Birdies { get; set; }
        public int Pars { get; set; }
        public int Bogeys { get; set; }
        public int DoubleBogeys { get; set; }
        public int Others { get; set; }
        public int NotRecorded { get; set; }
        public bool Used { get; set; }
        public bool GroupScoring { get; set; }
        public string Player2Name { get; set; }
        public double Player2Handicap { get; set; }
        public string Player3Name { get; set; }
        public double Player3Handicap { get; set; }
        public string Player4Name { get; set; }
        public double Player4Handicap { get; set; }
        public int StablefordFormatID { get; set; }
        public int Front9Points { get; set; }
        public int Back9Points { get; set; }
        public int TotalPoints { get; set; }
        public int? CourseHandicap { get; set; }
        public string Notes { get; set; }
        public double Cost { get; set; }
        public string TeeName { get; set; }
        public string ColorCode { get; set; }
        public bool HandicapEligible { get; set; }
        public double? CourseRating { get; set; }
        public int? Slope { get; set; }
        public double? HandicapDifferential { get; set; }
        public int PlayingConditionsCalc { get; set; }
        public Guid PhotoS3ID { get; set; }
        public int Holes { get; set; }
        public int? GhinScoreId { get; set; }
        public string GhinMessage { get; set; }
        public string GhinScoreType { get; set; }
        /// <summary>
        /// Per-hole rows; the Player2Score, Player3Score and Player4Score sums enumerate this list,
        /// and LINQ Where throws on a null source, so it must be set before those getters are read.
        /// </summary>
        public List<ScoreListItem> Scores { get; set; }

        /// <summary>
        /// Maps the hole-type code to a hole count: "18", "18R" and "9T" give 18, and every other
        /// code, including null or an unknown value, gives 9.
        /// </summary>
        public int TotalHoles
        {
            get
            {
                if (HoleTypeCode == "18" || HoleTypeCode == "18R" || HoleTypeCode == "9T")
                {
                    return 18;
                }
                else
                {
                    return 9;
                }
            }
        }

        #region Display properties

        public string PuttsPerHoleDisplay
        {
            get
            {
                // FormatStat receives TotalPutts with Holes as the base and a two-decimal format;
                // how a Holes value of 0 is handled is decided inside FormatStat, not here.
                return Utilities.FormatStat(TotalPutts, Holes, 1.0, "#0.00");
            }
        }

        public string ChipPitchSandPerHoleDisplay
        {
            get
            {
                return Utilities.FormatStat(TotalChipPitchSand, Holes, 1.0, "#0.00");
            }
        }

        public string EaglesDisplay
        {
            get
            {
                // FormatStat's percentage text is followed by the raw count in parentheses, so
                // Eagles = 1 ends with " (1)"; the birdie, par, bogey, double-bogey, other and
                // not-recorded properties below repeat this pattern with Holes as the base.
                return Utilities.FormatStat(Eagles, Holes, 1.0, "#0.0%") + " (" + Eagles.ToString() + ")";
            }
        }

        public string BirdiesDisplay
        {
            get
            {
                return Utilities.FormatStat(Birdies, Holes, 1.0, "#0.0%") + " (" + Birdies.ToString() + ")";
            }
        }

        public string ParsDisplay
        {
            get
            {
                return Utilities.FormatStat(Pars, Holes, 1.0, "#0.0%") + " (" + Pars.ToString() + ")";
            }
        }

        public string BogeysDisplay
        {
            get
            {
                return Utilities.FormatStat(Bogeys, Holes, 1.0, "#0.0%") + " (" + Bogeys.ToString() + ")";
            }
        }

        public string DoubleBogeysDisplay
        {
            get
            {
                return Utilities.FormatStat(DoubleBogeys, Holes, 1.0, "#0.0%") + " (" + DoubleBogeys.ToString() + ")";
            }
        }

        public string OthersDisplay
        {
            get
            {
                return Utilities.FormatStat(Others, Holes, 1.0, "#0.0%") + " (" + Others.ToString() + ")";
            }
        }

        public string NotRecordedDisplay
        {
            get
            {
                return Utilities.FormatStat(NotRecorded, Holes, 1.0, "#0.0%") + " (" + NotRecorded.ToString() + ")";
            }
        }

        public string SandSavesDisplay
        {
            get
            {
                // Checked here so a round with no sand-save attempts shows "-" instead of calling
                // FormatStat with a zero base.
                if (SandSaveAttempts == 0)
                {
                    return "-";
                }
                else
                {
                    return Utilities.FormatStat(SandSaves, SandSaveAttempts, 1.0, "#0.0%");
                }
            }
        }

        public string FairwaysLeftDisplay
        {
            get
            {
                // The fairway percentages use FairwayHoles as their base rather than Holes.
                return Utilities.FormatStat(FairwayLeft, FairwayHoles, 1.0, "#0.0%");
            }
        }

        public string FairwaysHitDisplay
        {
            get
            {
                return Utilities.FormatStat(Fairways, FairwayHoles, 1.0, "#0.0%");
            }
        }

        public string FairwaysRightDisplay
        {
            get
            {
                return Utilities.FormatStat(FairwayRight, FairwayHoles, 1.0, "#0.0%");
            }
        }

        public string FairwaysNotSpecifiedDisplay
        {
            get
            {
                // The remainder left after hit, left and right; for example, FairwayHoles 14 with
                // 8 hit, 3 left and 2 right gives 1 not specified, and the result goes negative if
                // the three counts add up to more than FairwayHoles.
                int notSpecified = FairwayHoles - (Fairways + FairwayLeft + FairwayRight);

                return Utilities.FormatStat(notSpecified, FairwayHoles, 1.0, "#0.0%");
            }
        }

        public ImageSource CoursePortraitUri
        {
            get
            {
                // A null or empty key falls through to a fixed stock thumbnail instead of building
                // a portrait path.
                if (!string.IsNullOrEmpty(PortraitKey))
                {
                    // Plain concatenation, so the PortraitPath setting must end with a slash; the
                    // Uri constructor throws if the joined string is not a valid absolute URI.
                    return ImageSource.FromUri(new Uri(AppSettingsManager.Settings["PortraitPath"] + "Portraits/Thumb/" + PortraitKey));
                }
                else
                {
                    return ImageSource.FromUri(new Uri("https://portraits.example/Stock/Thumb/StockCourse.png"));
                }
            }
        }

        public string BackgroundColor
        {
            get
            {
                // ColorCode is passed through unchanged, and the mapping to a colour string lives
                // in Utilities; TextColor below follows the same route.
                return Utilities.GetBackgroundColor(ColorCode);
            }
        }

        public string TextColor
        {
            get
            {
                return Utilities.GetTextColor(ColorCode);
            }
        }

        public string CourseLocation
        {
            get
            {
                // String concatenation treats null as empty, so a missing city gives ", Region"
                // and both missing give ", ".
                return CourseCity + ", " + CourseRegion;
            }
        }

        public bool Player2Visible
        {
            get
            {
                // Another player's column is shown only when a name is present; players 3 and 4
                // follow the same rule.
                return !string.IsNullOrEmpty(Player2Name);
            }
        }

        public int Player2Score
        {
            get
            {
                // Adds only the holes where a score for this player was entered; for example, rows
                // with 4, null and 5 give 9, and with no entered scores the sum is 0.
                return Scores.Where(s => s.Player2Score != null).Sum(s => s.Player2Score.Value);
            }
        }

        public bool Player3Visible
        {
            get
            {
                return !string.IsNullOrEmpty(Player3Name);
            }
        }

        public int Player3Score
        {
            get
            {
                return Scores.Where(s => s.Player3Score != null).Sum(s => s.Player3Score.Value);
            }
        }

        public bool Player4Visible
        {
            get
            {
                return !string.IsNullOrEmpty(Player4Name);
            }
        }

        public int Player4Score
        {
            get
            {
                return Scores.Where(s => s.Player4Score != null).Sum(s => s.Player4Score.Value);
            }
        }

        public bool IsGhinScore
        {
            get
            {
                // True whenever a GhinScoreId is present, whatever GhinMessage or GhinScoreType
                // hold.
                return GhinScoreId != null;
            }
        }

        #endregion
    }

    /// <summary>
    /// One hole's entry; the nullable fields can be left unset, and the player-score sums in
    /// ScoreInformation skip those rows instead of counting them as zero.
    /// </summary>
    public class ScoreListItem
    {
        public int HoleNumber { get; set; }
        public int HoleOrder { get; set; }
        public int? Par { get; set; }
        public int? Handicap { get; set; }
        public int? Score { get; set; }
        public int Match { get; set; }
        public int AdjustedScore { get; set; }
        public int? Putts { get; set; }
        public int DriveClub { get; set; }
        public int? DriveDistance { get; set; }
        public int ApproachClub { get; set; }
        public int? PenaltyStrokes { get; set; }
        public int Fairway { get; set; }
        public int Green { get; set; }
        public int SandSave { get; set; }
        public int? PuttDistance { get; set; }
        public int? ChipPitchSand { get; set; }
        public int? Player2Score { get; set; }
        public int? Player2Putts { get; set; }
        public int? Player3Score { get; set; }
        public int? Player3Putts { get; set; }
        public int? Player4Score { get; set; }
        public int? Player4Putts { get; set; }
        public int StablefordPoints { get; set; }
        public bool Entered { get; set; }
    }

    /// <summary>
    /// One comment on a round, with the commenter's name and portrait key for display.
    /// </summary>
    public class ScoreComment
    {
        public int CommentID { get; set; }
        public Guid RoundID { get; set; }
        public string Comment { get; set; }
        public Guid SubmitID { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public DateTime SubmitDate { get; set; }
        public string PortraitKey { get; set; }

        #region Display properties

        public ImageSource PortraitUri
        {
            get
            {
                // Unlike CoursePortraitUri, there is no empty-key check, so a null key yields a
                // URI ending in "Portraits/Small/".
                return ImageSource.FromUri(new Uri(AppSettingsManager.Settings["PortraitPath"] + "Portraits/Small/" + PortraitKey));
            }
        }

        public string PersonName
        {
            get
            {
                // A missing first or last name leaves a leading or trailing space, because null
                // concatenates as empty.
                return FirstName + " " + LastName;
            }
        }

        #endregion
    }

    /// <summary>
    /// Mirrors the display members of ScoreComment; SubmitName is stored, but PersonName is built
    /// only from FirstName and LastName.
    /// </summary>
    public class ScoreLike
    {
        public Guid RoundID { get; set; }
        public Guid SubmitID { get; set; }
        public string SubmitName { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public DateTime SubmitDate { get; set; }
        public string PortraitKey { get; set; }

        #region Display properties

        public ImageSource PortraitUri
        {
            get
            {
                return ImageSource.FromUri(new Uri(AppSettingsManager.Settings["PortraitPath"] + "Portraits/Small/" + PortraitKey));
            }
        }

        public string PersonName
        {
            get
            {
                return FirstName + " " + LastName;
            }
        }

        #endregion
    }

    /// <summary>
    /// Carries a like count and whether the user has liked the round.
    /// </summary>
    public class WebApiToggleLikeResponse
    {
        public int LikeCount { get; set; }
        public bool UserLiked { get; set; }
    }
}
