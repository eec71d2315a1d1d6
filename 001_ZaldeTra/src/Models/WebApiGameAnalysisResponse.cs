/*
 * Carries the result of a game analysis: the round list, per-hole scores, totals for a period,
 * best and worst rounds, equipment and club performance, and per-hole totals, all as settable
 * properties that a caller fills in. The only logic is in read-only getters that turn stored
 * numbers into display values. RoundResultItem derives a round differential from score, course
 * rating and slope. ScoreResultItem turns a hole's Score, Par, Putts and PlayTypeCode into a
 * result label and palette class names. ScoringTotals formats each total through
 * Utilities.FormatStat. None of the getters change state, so they can be read in any order.
 */
using System;
using System.Collections.Generic;
using ZaldeTra.Components;

namespace ZaldeTra.Models
{
    /// <summary>
    /// Top-level container; none of the lists are initialised here, so each stays null until set
    /// and readers must check before enumerating.
    /// </summary>
    public class WebApiGameAnalysisResponse
    {
        public string Report { get; set; }

        public Guid CourseId { get; set; }

        public string Period { get; set; }

        public List<RoundResultItem> RoundResults { get; set; }

        public List<ScoreResultItem> ScoreResults { get; set; }

        public List<ScoringTotals> ScoreTotals { get; set; }

        public List<SimpleStatTotals> SimpleStatTotals { get; set; }

        public List<FullStatTotals> FullStatTotals { get; set; }

        public ScoringBestAndWorst ScoringRecords { get; set; }

        public List<SelectedEquipmentItem> Equipment { get; set; }

        public List<ClubScoringInformation> ClubPerformance { get; set; }

        public List<HoleScoringTotals> ScoreByHoleTotals { get; set; }
    }

    /// <summary>
    /// One played round with its course, tee, front and back nine pars and scores, adjusted scores,
    /// counts of each score result, per-round stats, and names and handicaps for Player2 to
    /// Player4.
    /// </summary>
    public class RoundResultItem
    {
        public Guid RoundID { get; set; }
        public Guid CourseID { get; set; }
        public string CourseName { get; set; }
        public string CourseURLPath { get; set; }
        public Guid TeeID { get; set; }
        public int Front9Par { get; set; }
        public int Back9Par { get; set; }
        public double CourseRating { get; set; }
        public int Slope { get; set; }
        public DateTime RoundDate { get; set; }
        public string HoleTypeCode { get; set; }
        public string HoleTypeName { get; set; }
        public string ScoreTypeCode { get; set; }
        public string ScoreTypeName { get; set; }
        public string PlayTypeCode { get; set; }
        public string PlayTypeName { get; set; }
        public string RoundStatusCode { get; set; }
        public string RoundStatus { get; set; }
        public int Front9Score { get; set; }
        public int Back9Score { get; set; }
        public int TotalScore { get; set; }
        public int Front9AdjScore { get; set; }
        public int Back9AdjScore { get; set; }
        public int TotalAdjScore { get; set; }
        public int ConguAdjGross { get; set; }
        public int TotalPutts { get; set; }
        public int TotalChipPitchSand { get; set; }
        public int Fairways { get; set; }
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
        public string Notes { get; set; }
        public bool Used { get; set; }
        public double Cost { get; set; }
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
        public int CourseHandicap { get; set; }

        /// <summary>
        /// Scales the gap between TotalScore and CourseRating by 113 over Slope and rounds to one
        /// decimal using Math.Round's default to-even midpoint rule. Example: score 90, rating 72.0
        /// and slope 130 give 113 / 130 × 18 ≈ 15.646, returned as 15.6.
        /// </summary>
        public double RoundDiff
        {
            get
            {
                // A rating or slope of zero or below yields 0, which also keeps the slope division
                // from dividing by zero.
                if (CourseRating > 0 && Slope > 0)
                {
                    // Slope is converted to double first so that 113 / Slope is floating-point
                    // division; with integers, any slope above 113 would give 0.
                    return Math.Round(113 / Convert.ToDouble(Slope) * (TotalScore - CourseRating - 0), 1);
                }

                return 0;
            }
        }
    }

    /// <summary>
    /// One hole of one round with club, distance and outcome details and the other players' scores.
    /// Score and Putts are the only nullable stats, and each getter below handles null in its own
    /// way.
    /// </summary>
    public class ScoreResultItem
    {
        public Guid RoundID { get; set; }
        public Guid CourseID { get; set; }
        public string CourseName { get; set; }
        public string CourseURLPath { get; set; }
        public Guid TeeID { get; set; }
        public string PlayTypeCode { get; set; }
        public DateTime RoundDate { get; set; }
        public int HoleNumber { get; set; }
        public int HoleOrder { get; set; }
        public int Par { get; set; }
        public int Handicap { get; set; }
        public int? Score { get; set; }
        public int? Putts { get; set; }
        public int DriveClub { get; set; }
        public int DriveDistance { get; set; }
        public int ApproachClub { get; set; }
        public int PenaltyStrokes { get; set; }
        public int Fairway { get; set; }
        public bool Green { get; set; }
        public short SandSave { get; set; }
        public int PuttDistance { get; set; }
        public int ChipPitchSand { get; set; }
        public int Player2Score { get; set; }
        public int Player2Putts { get; set; }
        public int Player3Score { get; set; }
        public int Player3Putts { get; set; }
        public int Player4Score { get; set; }
        public int Player4Putts { get; set; }
        public int StablefordPoints { get; set; }

        /// <summary>
        /// Returns a label whose meaning depends on PlayTypeCode, and an unlisted or null code
        /// yields an empty string. Comparisons against the nullable Score are lifted, so any
        /// comparison with a null Score is false.
        /// </summary>
        public string Result
        {
            get
            {
                switch (PlayTypeCode)
                {
                    case "ST":
                        // A null or zero Score is not recorded, as in ScoreClass, and falls through
                        // to "Other". Anything two or more under par, including a hole in one on a
                        // par 4, counts as "Eagle".
                        if (Score > 0 && Score <= Par - 2)
                            return "Eagle";
                        // Example for par 4 under "ST": 2 gives Eagle, 3 Birdie, 4 Par, 5 Bogey, 6
                        // Dbl. Bogey, and 7 or more Other.
                        if (Score == Par - 1)
                            return "Birdie";
                        if (Score == Par)
                            return "Par";
                        if (Score == Par + 1)
                            return "Bogey";
                        if (Score == Par + 2)
                            return "Dbl. Bogey";
                        return "Other";

                    case "MP":
                        // Under "MP" the sign of Score decides the hole: negative gives "Lost" and
                        // positive gives "Won". Zero or null reaches "Even" because both lifted
                        // comparisons are false for null.
                        if (Score < 0)
                            return "Lost";
                        if (Score > 0)
                            return "Won";
                        return "Even";


                    case "SB":
                        // Under "SB" the stored Score itself is shown, so a null Score yields an
                        // empty string from Nullable ToString.
                        return Score.ToString();
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Chooses a palette class using the same par thresholds as Result, but checks first for a
        /// missing or zero score so it gets the not-recorded class rather than "other". "SB" and
        /// unlisted codes get an empty string.
        /// </summary>
        public string ScoreClass
        {
            get
            {
                switch (PlayTypeCode)
                {
                    case "ST":
                        // GetValueOrDefault folds null into 0, so this single check catches both
                        // before any par comparison.
                        if (Score.GetValueOrDefault() == 0)
                            return "color-palette-notrecorded";
                        // Score is non-zero here, so this matches any score two or more under par,
                        // such as 1 on a par 3.
                        if (Score <= Par - 2)
                            return "color-palette-eagle";
                        if (Score == Par - 1)
                            return "color-palette-birdie";
                        if (Score == Par)
                            return "color-palette-par";
                        if (Score == Par + 1)
                            return "color-palette-bogey";
                        if (Score == Par + 2)
                            return "color-palette-doublebogey";

                        return "color-palette-other";

                    case "MP":
                        if (Score < 0)
                            return "color-palette-losehole";
                        if (Score > 0)
                            return "color-palette-winhole";
                        // An even "MP" hole, zero or null, leaves the switch and gets no class.
                        break;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Reuses the score palette for putt counts, treating two putts as par: 0 gives eagle, 1
        /// birdie, 2 par, 3 bogey, and 4 or more other. Unlike ScoreClass, it ignores PlayTypeCode.
        /// A null Putts gives an empty class, while 0 putts is coloured.
        /// </summary>
        public string PuttingClass
        {
            get
            {
                if (!Putts.HasValue)
                    return string.Empty;

                if (Putts == 0)
                    return "color-palette-eagle";
                if (Putts == 1)
                    return "color-palette-birdie";
                if (Putts == 2)
                    return "color-palette-par";
                if (Putts == 3)
                    return "color-palette-bogey";

                return "color-palette-other";
            }
        }
    }

    /// <summary>
    /// Totals for one Period over Count rounds and Holes holes, with one counter per score result
    /// plus NotRecorded.
    /// </summary>
    public class ScoringTotals
    {
        public string Period { get; set; }

        public int Count { get; set; }

        public int Holes { get; set; }

        public int RoundPar { get; set; }

        public int TotalScore { get; set; }

        public int TotalAdjScore { get; set; }

        public int TotalPoints { get; set; }

        /// <summary>
        /// Unlike RoundResultItem.RoundDiff, this is a stored value and is not computed from rating
        /// and slope here.
        /// </summary>
        public double RoundDiff { get; set; }

        public int TotalPutts { get; set; }

        public int Eagles { get; set; }

        public int Birdies { get; set; }

        public int Pars { get; set; }

        public int Bogeys { get; set; }

        public int DoubleBogeys { get; set; }

        public int Others { get; set; }

        public int NotRecorded { get; set; }

        /// <summary>
        /// Every display getter in this class passes its raw total with Holes, the constant 18 and
        /// the "#0.0" format to Utilities.FormatStat; a new display property should use the same
        /// arguments to match the others.
        /// </summary>
        public string RoundParDisplay
        {
            get
            {
                return Utilities.FormatStat(RoundPar, Holes, 18, "#0.0");
            }
        }

        public string TotalScoreDisplay
        {
            get
            {
                return Utilities.FormatStat(TotalScore, Holes, 18, "#0.0");
            }
        }

        public string TotalAdjScoreDisplay
        {
            get
            {
                return Utilities.FormatStat(TotalAdjScore, Holes, 18, "#0.0");
            }
        }

        public string RoundDiffDisplay
        {
            get
            {
                return Utilities.FormatStat(RoundDiff, Holes, 18, "#0.0");
            }
        }

        public string TotalPointsDisplay
        {
            get
            {
                return Utilities.FormatStat(TotalPoints, Holes, 18, "#0.0");
            }
        }

        public string TotalPuttsDisplay
        {
            get
            {
                return Utilities.FormatStat(TotalPutts, Holes, 18, "#0.0");
            }
        }
    }

    /// <summary>
    /// Per-Period counters of greens, fairways, sand saves against attempts, up-and-downs and
    /// penalty strokes over Count rounds and Holes holes; no rates are computed here.
    /// </summary>
    public class SimpleStatTotals
    {
        public string Period { get; set; }

        public int Count { get; set; }

        public int Holes { get; set; }

        public int GreensInRegulation { get; set; }

        public int Fairways { get; set; }

        public int SandSaves { get; set; }

        public int SandSaveAttempts { get; set; }

        public int UpAndDowns { get; set; }

        public int PenaltyStrokes { get; set; }
    }

    /// <summary>
    /// Detailed putting, driving, fairway, chipping and scramble totals for a Period. Most totals
    /// sit beside their own ...Holes count, such as PuttDistance with PuttDistanceHoles, rather
    /// than sharing one hole count.
    /// </summary>
    public class FullStatTotals
    {
        public string Period { get; set; }

        public bool Active { get; set; }

        public int PuttHoles { get; set; }

        public int NumberOfPutts { get; set; }

        public int NumberOfThreePutts { get; set; }

        public int GIRHoles { get; set; }

        public int GIRPutts { get; set; }

        public int PuttDistanceHoles { get; set; }

        public int PuttDistance { get; set; }

        public int PuttDistanceGIRHoles { get; set; }

        public int PuttDistanceGIR { get; set; }

        public int PuttDistanceChipHoles { get; set; }

        public int PuttDistanceChip { get; set; }

        public int BirdiePuttHoles { get; set; }

        public int BirdiePuttMakes { get; set; }

        public int ParPuttHoles { get; set; }

        public int ParPuttMakes { get; set; }

        public int FairwayHoles { get; set; }

        public int FairwayHits { get; set; }

        public int DriveHoles { get; set; }

        public int DriveDistance { get; set; }

        public int ChippingHoles { get; set; }

        public int NumberOfChips { get; set; }

        public int ScrambleScore { get; set; }

        public int ScrambleHoles { get; set; }
    }

    /// <summary>
    /// Totals for one HoleNumber across rounds. Count and CountScored are kept separately, and sand
    /// saves and up-and-downs are stored as converted against attempted pairs.
    /// </summary>
    public class HoleScoringTotals
    {
        public int HoleNumber { get; set; }

        public int Count { get; set; }

        public int CountScored { get; set; }

        public int HolePar { get; set; }

        public int HoleScore { get; set; }

        public int HolePoints { get; set; }

        public int HolePutts { get; set; }

        public int PenaltyStrokes { get; set; }

        public int Fairways { get; set; }

        public int Greens { get; set; }

        public int SandSavesConverted { get; set; }

        public int SandSavesAttempted { get; set; }

        public int UpAndDownsConverted { get; set; }

        public int UpAndDownsAttempted { get; set; }

        public int Eagles { get; set; }

        public int Birdies { get; set; }

        public int Pars { get; set; }

        public int Bogeys { get; set; }

        public int DoubleBogeys { get; set; }

        public int Others { get; set; }

        public int NotRecorded { get; set; }
    }

    /// <summary>
    /// Holds best and worst records separately for 18-hole and 9-hole rounds, each as its own
    /// BestAndWorstTotals.
    /// </summary>
    public class ScoringBestAndWorst
    {
        public BestAndWorstTotals Best18Hole { get; set; }

        public BestAndWorstTotals Worst18Hole { get; set; }

        public BestAndWorstTotals Best9Hole { get; set; }

        public BestAndWorstTotals Worst9Hole { get; set; }
    }

    /// <summary>
    /// For each stat, a ...Result property holds a RoundResultItem and pairs with a ...Qty integer
    /// of the same stem. Holes and Best tell which of the four slots in ScoringBestAndWorst the
    /// instance fills.
    /// </summary>
    public class BestAndWorstTotals
    {
        public int Holes { get; set; }

        public bool Best { get; set; }

        public RoundResultItem TotalScoreResult { get; set; }

        public RoundResultItem TotalPointsResult { get; set; }

        public RoundResultItem TotalPuttsResult { get; set; }

        public RoundResultItem PenaltyStrokesResult { get; set; }

        public RoundResultItem FairwaysResult { get; set; }

        public RoundResultItem GreensResult { get; set; }

        public RoundResultItem SandSavesResult { get; set; }

        public RoundResultItem UpAndDownsResult { get; set; }

        public RoundResultItem EaglesResult { get; set; }

        public RoundResultItem BirdiesResult { get; set; }

        public RoundResultItem ParsResult { get; set; }

        public RoundResultItem BogeysResult { get; set; }

        public RoundResultItem DoubleBogeysResult { get; set; }

        public RoundResultItem OthersResult { get; set; }

        public int TotalScoreQty { get; set; }

        public int TotalPointsQty { get; set; }

        public int TotalPuttsQty { get; set; }

        public int PenaltyStrokesQty { get; set; }

        public int FairwaysQty { get; set; }

        public int GreensQty { get; set; }

        public int SandSavesQty { get; set; }

        public int UpAndDownsQty { get; set; }

        public int EaglesQty { get; set; }

        public int BirdiesQty { get; set; }

        public int ParsQty { get; set; }

        public int BogeysQty { get; set; }

        public int DoubleBogeysQty { get; set; }

        public int OthersQty { get; set; }
    }

    /// <summary>
    /// Performance of one piece of equipment, split into tee-shot and approach counters. Each group
    /// keeps a total count and a scored count alongside stroke and par sums, one counter per score
    /// result and a not-scored counter. Distance sums come with their own ...DistanceCount.
    /// </summary>
    public class ClubScoringInformation
    {
        public Guid EquipmentID { get; set; }

        public string BusinessName { get; set; }

        public string EquipmentName { get; set; }

        public string EquipmentTypeCode { get; set; }

        public string EquipmentTypeName { get; set; }

        public string EquipmentSubType { get; set; }

        public int EqIndex { get; set; }

        public string ThumbnailUrl { get; set; }

        public int TeeShotCount { get; set; }

        public int TeeShotCountScored { get; set; }

        public int TeeShotStrokeCount { get; set; }

        public int TeeShotPar { get; set; }

        public int TeeShotDistance { get; set; }

        public int TeeShotDistanceCount { get; set; }

        public int TeeShotFariwayCount { get; set; }

        public int TeeShotGIRCount { get; set; }

        public int TeeShotEagleCount { get; set; }

        public int TeeShotBirdieCount { get; set; }

        public int TeeShotParCount { get; set; }

        public int TeeShotBogeyCount { get; set; }

        public int TeeShotDoubleBogeyCount { get; set; }

        public int TeeShotOtherCount { get; set; }

        public int TeeShotNotScoredCount { get; set; }

        public int ApproachCount { get; set; }

        public int ApproachCountScored { get; set; }

        public int ApproachStrokeCount { get; set; }

        public int ApproachPar { get; set; }

        public int ApproachEagleCount { get; set; }

        public int ApproachBirdieCount { get; set; }

        public int ApproachParCount { get; set; }

        public int ApproachBogeyCount { get; set; }

        public int ApproachDoubleBogeyCount { get; set; }

        public int ApproachOtherCount { get; set; }

        public int ApproachShotNotScoredCount { get; set; }

        public int ApproachGIRCount { get; set; }

        public int ApproachPuttsGIR { get; set; }

        public int ApproachGIRDistanceCount { get; set; }

        public int ApproachGIRDistance { get; set; }
    }

    /// <summary>
    /// Pairs one ScoringTotals with a Microcharts donut chart for a scoring summary; the chart is
    /// set separately and is not built from Stats here.
    /// </summary>
    public class ScoringSummaryModalModel
    {
        public ScoringTotals Stats { get; set; }

        public Microcharts.DonutChart ScoringBreakdownChart { get; set; }
    }
}
