/*
 * Shapes the equipment statistics response as a list of per-club rows. Each row is a flat set of
 * integer counters and totals with no computed members, so nothing here derives averages or ratios
 * from them.
 */
using System;
using System.Collections.Generic;

namespace ZaldeTra.Models
{
    public class WebApiEquipmentStatisticsResponse
    {
        public List<ClubStatisticsItem> Statistics { get; set; }
    }

    public class ClubStatisticsItem
    {
        public int EqIndex { get; set; }

        public string Type { get; set; }

        public int ShotCount { get; set; }

        public int TeeShotCountScored { get; set; }

        public int StrokeCount { get; set; }

        public int Par { get; set; }

        public int Distance { get; set; }

        public int DistanceCount { get; set; }

        public int FairwayCount { get; set; }

        public int FairwayLeft { get; set; }

        public int FairwayRight { get; set; }

        public int FairwayHoles { get; set; }

        public int PuttCount { get; set; }

        public int PuttsLess2 { get; set; }

        public int PuttsEqual2 { get; set; }

        public int PuttsGreater2 { get; set; }

        public int GIRPutts { get; set; }

        public int GIRCount { get; set; }

        public int GIRDistanceCount { get; set; }

        public int EagleCount { get; set; }

        public int BirdieCount { get; set; }

        public int ParCount { get; set; }

        public int BogeyCount { get; set; }

        public int DoubleBogeyCount { get; set; }

        public int OtherCount { get; set; }

        public int NotScoredCount { get; set; }

        /// <summary>
        /// All counters default to zero when not assigned, so any caller dividing by one of them,
        /// such as HoleCount, has to check for zero first.
        /// </summary>
        public int HoleCount { get; set; }
    }
}
