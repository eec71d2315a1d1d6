/*
 * Plain data models for a golf scoring app: user profiles and settings, aggregated scoring
 * statistics, per-club gear statistics with charts, Stableford point formats, and the cells of a
 * score table. The statistics types hold raw counters and expose read-only display strings
 * computed from those counters on every read through Utilities.FormatStat, so nothing cached goes
 * stale when a counter changes. UserDBRecord is the only type marked for SQLite storage.
 * ScoreTableColumn reads the app theme when it is constructed, so its colors match the theme in
 * force at that moment.
 */
using Rg.Plugins.Popup.Pages;
using System;
using System.Collections.Generic;
using ZaldeTra.Components;
using SQLite;
using Xamarin.Forms;

namespace ZaldeTra.Models
{
    public class LookupPlayerModalPageViewModel
    {
        public List<FollowingItem> Following { get; set; }
    }

    /// <summary>
    /// Counters are running totals, and most are paired with a count of the holes they were
    /// recorded on (Putts with PuttsHoles, SandSaves with SandSaveAttempts, FairwayHits with
    /// FairwayHoles). The display properties depend on that pairing, so a new counter should come
    /// with its matching hole count.
    /// </summary>
    public class StatisticsItem
    {
        public int TotalHoles { get; set; }
        public int TotalRounds { get; set; }
        public int StrokePlayHoles { get; set; }
        public int TotalScore { get; set; }
        public int Greens { get; set; }
        public int Fairways { get; set; }
        public int Putts { get; set; }
        public int PuttsHoles { get; set; }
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
        public int GIRHoles { get; set; }
        public int GIRPutts { get; set; }
        public int FairwayHoles { get; set; }
        public int FairwayHits { get; set; }
        public int FairwayLeft { get; set; }
        public int FairwayRight { get; set; }
        public int PuttsLess2 { get; set; }
        public int PuttsEqual2 { get; set; }
        public int PuttsGreater2 { get; set; }
        public int DriveHoles { get; set; }
        public int DriveDistance { get; set; }
        public int PuttDistanceHoles { get; set; }
        public int PuttDistance { get; set; }
        public int ScramblingHoles { get; set; }
        public int ScramblingScore { get; set; }
        public int ChipPitchSand { get; set; }
        public int ChipPitchSandHoles { get; set; }
        public double TotalCost { get; set; }
        public int TotalCostRounds { get; set; }
        public int StablefordPoints { get; set; }

        /// <summary>
        /// Each display passes a total, the count it relates to, a scale of 18 or 1, and a .NET
        /// custom format string. In .NET formats "%" multiplies by 100 and appends a percent sign,
        /// and "#0.0" keeps at least one integer digit and one decimal.
        /// </summary>
        public string TotalScoreDisplay => Utilities.FormatStat(TotalScore, TotalHoles, 18, "#0.0");
        public string PuttsDisplay => Utilities.FormatStat(Putts, PuttsHoles, 1, "#0.00");
        public string ChipPitchSandDisplay => Utilities.FormatStat(ChipPitchSand, ChipPitchSandHoles, 1, "#0.00");
        public string StablefordDisplay => Utilities.FormatStat(StablefordPoints, TotalHoles, 18, "#0.00");

        /// <summary>
        /// The score-type displays append the raw count in parentheses after the formatted text, so
        /// Birdies = 3 produces the FormatStat text followed by " (3)".
        /// </summary>
        public string EaglesDisplay => Utilities.FormatStat(Eagles, TotalHoles, 1, "#0.0%") + " (" + Eagles + ")";
        public string BirdiesDisplay => Utilities.FormatStat(Birdies, TotalHoles, 1, "#0.0%") + " (" + Birdies + ")";
        public string ParsDisplay => Utilities.FormatStat(Pars, TotalHoles, 1, "#0.0%") + " (" + Pars + ")";
        public string BogeysDisplay => Utilities.FormatStat(Bogeys, TotalHoles, 1, "#0.0%") + " (" + Bogeys + ")";
        public string DoubleBogeysDisplay => Utilities.FormatStat(DoubleBogeys, TotalHoles, 1, "#0.0%") + " (" + DoubleBogeys + ")";
        public string OthersDisplay => Utilities.FormatStat(Others, TotalHoles, 1, "#0.0%") + " (" + Others + ")";
        public string NotRecordedDisplay => Utilities.FormatStat(NotRecorded, TotalHoles, 1, "#0.0%") + " (" + NotRecorded + ")";

        public string GreensDisplay => Utilities.FormatStat(Greens, TotalHoles, 18, "#0.00");
        public string FairwaysDisplay => Utilities.FormatStat(Fairways, TotalHoles, 18, "#0.00");
        public string SandSavesDisplay => Utilities.FormatStat(SandSaves, SandSaveAttempts, 1, "#0.0%");
        public string UpAndDownsDisplay => Utilities.FormatStat(UpAndDowns, TotalHoles, 18, "#0.0");
        public string PenaltyStrokesDisplay => Utilities.FormatStat(PenaltyStrokes, TotalHoles, 18, "#0.0");
        public string FairwaysLeftDisplay => Utilities.FormatStat(FairwayLeft, FairwayHoles, 1, "#0.0%");
        public string FairwaysHitDisplay => Utilities.FormatStat(FairwayHits, FairwayHoles, 1, "#0.0%");
        public string FairwaysRightDisplay => Utilities.FormatStat(FairwayRight, FairwayHoles, 1, "#0.0%");
        /// <summary>
        /// Holes with no fairway direction are not stored; they are the remainder after hits, lefts
        /// and rights. With FairwayHoles 14, FairwayHits 8, FairwayLeft 3 and FairwayRight 2, the
        /// value passed is 14 - 13 = 1. If the three counters add up to more than FairwayHoles, the
        /// value passed is negative.
        /// </summary>
        public string FairwaysNotSpecifiedDisplay => Utilities.FormatStat((FairwayHoles - (FairwayHits + FairwayLeft + FairwayRight)), FairwayHoles, 1, "#0.0%");
    }

    public class UserApproachStatistic
    {
        public int EqIndex { get; set; }
        public int HoleNumber { get; set; }
        public int Par { get; set; }
        public int Attempts { get; set; }
        public double AverageScore { get; set; }
        public int GreensHit { get; set; }
        public double Average1stPutt { get; set; }
    }

    /// <summary>
    /// A hole that appears in a list with no score yet entered.
    /// </summary>
    public class EmptyHoleItem
    {
        public int HoleNumber { get; set; }
        public int HoleOrder { get; set; }
        public int? Par { get; set; }
        /// <summary>
        /// Fills the localized hole_label format with the hole number and the par; a null Par is
        /// passed as 0.
        /// </summary>
        public string HoleDescription => string.Format(Resources.Language.hole_label, HoleNumber, Par.GetValueOrDefault());
    }

    /// <summary>
    /// SQLite row holding user data as a single string column, looked up by UserKey.
    /// </summary>
    public class UserDBRecord
    {
        /// <summary>
        /// Key value for the row of the signed-in user.
        /// </summary>
        public const string CURRENT_USER_RECORD = "current_user";

        /// <summary>
        /// As the SQLite primary key, UserKey allows one row per key.
        /// </summary>
        [PrimaryKey]
        public string UserKey { get; set; }
        public string UserDetail { get; set; }
    }

    /// <summary>
    /// Profile bundle that, unlike UserDetail, carries the IsExisting and IsPending flags and has
    /// no Stableford format.
    /// </summary>
    public class ProfileDetail
    {
        public bool IsExisting { get; set; }
        public bool IsPending { get; set; }
        public UserInformation UserInfo { get; set; }
        public StatisticsItem UserStats { get; set; }
        public List<SelectedEquipmentItem> SelectedEquipment { get; set; }
    }

    public class UserDetail
    {
        public UserInformation UserInfo { get; set; }
        public StatisticsItem UserStats { get; set; }
        public List<SelectedEquipmentItem> SelectedEquipment { get; set; }
        public StablefordFormat StablefordInfo { get; set; }
    }

    public class UserInformation
    {
        public Guid UserId { get; set; }
        public string Email { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string PortraitKey { get; set; }
        public string GenderTypeCode { get; set; }
        public string CountryCode { get; set; }
        public string CountryName { get; set; }
        public string RegionCode { get; set; }
        public string RegionName { get; set; }
        public string City { get; set; }
        public string Birthday { get; set; }
        public bool Administrator { get; set; }
        public bool Active { get; set; }
        public bool Hidden { get; set; }
        public DateTime HandicapStartDate { get; set; }
        public string HandicapNumber { get; set; }
        public string HandicapMode { get; set; }
        public bool HandicapOverride { get; set; }
        /// <summary>
        /// Nullable, so a user with no handicap is distinct from a handicap of zero.
        /// </summary>
        public double? Handicap { get; set; }
        public string GhinPassword { get; set; }
        public bool PostScoresToGhin { get; set; }
        public DateTime EnrollDate { get; set; }
        public DateTime LastVisitedDate { get; set; }
        public string Summary { get; set; }
        public bool Private { get; set; }
        public bool ShowStatPutts { get; set; }
        public bool ShowStatFairways { get; set; }
        public bool ShowStatGIR { get; set; }
        public bool ShowStatDriveDistance { get; set; }
        public bool ShowStatDriveClub { get; set; }
        public bool ShowStatApproachClub { get; set; }
        public bool ShowStatPuttDistance { get; set; }
        public bool ShowStatChipping { get; set; }
        public bool ShowStatSandSaves { get; set; }
        public bool ShowStatPenaltys { get; set; }
        public bool ShowStatStableford { get; set; }
        public bool EmailSiteUpdates { get; set; }
        public bool EmailFriendAddScores { get; set; }
        public bool EmailFriendAddComments { get; set; }
        public bool VendorNotify { get; set; }
        public bool AcceptTerms { get; set; }
        public bool ValidEmail { get; set; }
        public int LicenseLevel { get; set; }
        public int Followers { get; set; }
        public int Following { get; set; }
    }

    /// <summary>
    /// Point values for one Stableford format, one field per result from TripleEagle through Other.
    /// </summary>
    public class StablefordFormat
    {
        public int FormatID { get; set; }
        public string FormatName { get; set; }
        public int TripleEagle { get; set; }
        public int DoubleEagle { get; set; }
        public int Eagle { get; set; }
        public int Birdie { get; set; }
        public int Par { get; set; }
        public int Bogey { get; set; }
        public int Other { get; set; }
    }

    /// <summary>
    /// Per-club view model for the gear screen: club details, drive and approach statistics, and
    /// three donut charts.
    /// </summary>
    public class ViewGearModel
    {
        /// <summary>
        /// The charts are created here so a view can bind to them before any data is loaded, and
        /// they are never null unless a setter replaces them.
        /// </summary>
        public ViewGearModel()
        {
            DriveScoringChart = new Microcharts.DonutChart();
            ApproachScoringChart = new Microcharts.DonutChart();
            ApproachPuttingChart = new Microcharts.DonutChart();
        }

        public int EqIndex { get; set; }
        public Guid EquipmentID { get; set; }
        public int Distance { get; set; }
        public ImageSource ImageUri { get; set; }
        public string Description { get; set; }
        public string BusinessName { get; set; }
        public bool Deleted { get; set; }
        public string EquipmentSubType { get; set; }
        public int FairwaysNotSpecified { get; set; }
        public ClubStatisticsItem DriveStats { get; set; }
        public ClubStatisticsItem ApproachStats { get; set; }
        public Microcharts.DonutChart DriveScoringChart { get; set; }
        public Microcharts.DonutChart ApproachScoringChart { get; set; }
        public Microcharts.DonutChart ApproachPuttingChart { get; set; }

        /// <summary>
        /// All the stat displays return an empty string while their source statistics are null, so
        /// a club with no recorded drives or approaches shows blank text rather than failing.
        /// </summary>
        public string FairwaysLeftDisplay => DriveStats == null ? string.Empty : Utilities.FormatStat(DriveStats.FairwayLeft, DriveStats.FairwayHoles, 1, "#0.0%");
        public string FairwaysHitDisplay => DriveStats == null ? string.Empty : Utilities.FormatStat(DriveStats.FairwayCount, DriveStats.FairwayHoles, 1, "#0.0%");
        public string FairwaysRightDisplay => DriveStats == null ? string.Empty : Utilities.FormatStat(DriveStats.FairwayRight, DriveStats.FairwayHoles, 1, "#0.0%");
        /// <summary>
        /// Same remainder as the overall statistics: drive holes not counted as hit, left or right.
        /// </summary>
        public string FairwaysNotSpecifiedDisplay => DriveStats == null ? string.Empty : Utilities.FormatStat((DriveStats.FairwayHoles - (DriveStats.FairwayCount + DriveStats.FairwayLeft + DriveStats.FairwayRight)), DriveStats.FairwayHoles, 1, "#0.0%");
        public string GIRPercentDisplay => ApproachStats == null ? string.Empty : Utilities.FormatStat(ApproachStats.GIRCount, ApproachStats.HoleCount, 1, "#0.0%");
        /// <summary>
        /// Both the first-putt distance and the putts per green in regulation use GIRCount as the
        /// count, so they relate only to greens hit in regulation.
        /// </summary>
        public string Avg1stPuttDistanceDisplay => ApproachStats == null ? string.Empty : Utilities.FormatStat(ApproachStats.GIRDistanceCount, ApproachStats.GIRCount, 1, "#0.0");
        public string PuttsPerGIRDisplay => ApproachStats == null ? string.Empty : Utilities.FormatStat(ApproachStats.GIRPutts, ApproachStats.GIRCount, 1, "#0.0");

        public bool ShowStatPutts { get; set; }
        /// <summary>
        /// Bindable flags that let the view hide the drive or approach sections when those
        /// statistics are absent.
        /// </summary>
        public bool HasDriveStats { get { return (DriveStats != null); } }
        public bool HasApproachStats { get { return (ApproachStats != null); } }
    }

    /// <summary>
    /// One row of a score table with fixed columns for nine holes plus a title, a subtotal and a
    /// total, so an 18-hole card needs more than one row.
    /// </summary>
    public class ScoreTableRow
    {
        public ScoreTableColumn Title { get; set; }
        public ScoreTableColumn Hole1 { get; set; }
        public ScoreTableColumn Hole2 { get; set; }
        public ScoreTableColumn Hole3 { get; set; }
        public ScoreTableColumn Hole4 { get; set; }
        public ScoreTableColumn Hole5 { get; set; }
        public ScoreTableColumn Hole6 { get; set; }
        public ScoreTableColumn Hole7 { get; set; }
        public ScoreTableColumn Hole8 { get; set; }
        public ScoreTableColumn Hole9 { get; set; }
        public ScoreTableColumn Subtotal { get; set; }
        public ScoreTableColumn Total { get; set; }
    }

    public class ScoreTableColumn
    {
        public string Text { get; set; }
        public string SubText { get; set; }
        public string TextColor { get; set; }
        public string BackgroundColor { get; set; }
        public string FontFamily { get; set; }
        public FontAttributes FontAttributes { get; set; }
        public double FontSize { get; set; }

        /// <summary>
        /// Nullable, so an unplayed hole has no strokes rather than zero.
        /// </summary>
        public int? Strokes { get; set; }

        /// <summary>
        /// Colors come from App.CurrentTheme at construction, so columns built before a theme
        /// change keep the old colors until they are created again. Dark mode swaps the text and
        /// background colors of light mode. Font, weight and size are the same in both.
        /// </summary>
        public ScoreTableColumn()
        {
            if (App.CurrentTheme == OSAppTheme.Dark)
            {
                TextColor = "#F7F7F7";
                BackgroundColor = "#3A3A3A";                
            }
            else
            {
                TextColor = "#3A3A3A";
                BackgroundColor = "#F7F7F7";
            }
            FontFamily = "Vazirmatn";
            FontAttributes = FontAttributes.Bold;
            FontSize = 24;
        }

        /// <summary>
        /// Builds a new brush from the hex string on every read, so TextColor must stay a hex color
        /// string that Color.FromHex can parse.
        /// </summary>
        public Brush TextColorBrush => new SolidColorBrush(Color.FromHex(TextColor));
    }
}
