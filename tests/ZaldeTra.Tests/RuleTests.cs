/*
 * Unit tests of the app's static rules for course handicap, net score, Stableford points, GPS
 * geometry and app settings. Each call gets its input straight from the test, with no phone or
 * server.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;
using ZaldeTra.Components;
using ZaldeTra.Forms;
using ZaldeTra.Models;

namespace ZaldeTra.Tests
{
    // The rules the scoring and GPS jobs rest on, through the app's own static code.
    public class RuleTests
    {
        /// <summary>
        /// This builds par-4 holes with stroke index equal to the hole number and no scores.
        /// </summary>
        static ScoreInformation Round(string holeType, int holes, double? rating, int? slope, bool eligible = true)
        {
            return new ScoreInformation
            {
                HoleTypeCode = holeType,
                CourseRating = rating,
                Slope = slope,
                HandicapEligible = eligible,
                Scores = Enumerable.Range(1, holes).Select(h => new ScoreListItem { HoleNumber = h, Par = 4, Handicap = h }).ToList()
            };
        }

        [Fact]
        public void CourseHandicapScalesTheIndexBySlopeAndRatingAndHalvesItForNineHoles()
        {
            // 12.4 x 130 / 113 is about 14.27, and with rating 71.8 against par 72 this gives 14.
            Assert.Equal(14, Utilities.Calculate_CourseHandicap(12.4, Round("18", 18, 71.8, 130)));
            Assert.Equal(11, Utilities.Calculate_CourseHandicap(20, Round("F9", 9, 35.5, 125)));
            // A round not eligible, or one with no rating or slope, just rounds the index, 12.4 to
            // 12.
            Assert.Equal(12, Utilities.Calculate_CourseHandicap(12.4, Round("18", 18, 71.8, 130, eligible: false)));
            Assert.Equal(12, Utilities.Calculate_CourseHandicap(12.4, Round("18", 18, null, null)));
            // No index gives a course handicap of 0.
            Assert.Equal(0, Utilities.Calculate_CourseHandicap(null, Round("18", 18, 71.8, 130)));
        }

        [Fact]
        public void NetScoreGivesTheRemainderStrokesToTheHardestHoles()
        {
            var scores = Round("18", 18, 72, 113).Scores;
            var list = EditScoreHolePage.GetHandicapList(scores);
            // 22 over 18 holes: one stroke everywhere, a second on stroke indexes 1-4.
            Assert.Equal(3, EditScoreHolePage.Calculate_NetScore(22, 18, new ScoreListItem { Handicap = 4, Score = 5 }, list));
            Assert.Equal(4, EditScoreHolePage.Calculate_NetScore(22, 18, new ScoreListItem { Handicap = 5, Score = 5 }, list));
            Assert.Equal(5, EditScoreHolePage.Calculate_NetScore(null, 18, new ScoreListItem { Handicap = 5, Score = 5 }, list));
            // 40 strokes are two a hole plus four more, so index 1 gets three. A net below zero
            // comes out 0.
            Assert.Equal(0, EditScoreHolePage.Calculate_NetScore(40, 18, new ScoreListItem { Handicap = 1, Score = 1 }, list));
        }

        [Fact]
        public void StablefordPointsFollowTheNetScoreAgainstPar()
        {
            var format = new StablefordFormat { TripleEagle = 6, DoubleEagle = 5, Eagle = 4, Birdie = 3, Par = 2, Bogey = 1, Other = 0 };
            // Gross 0 to 7 on par 4 runs from four under to three over; double bogey and worse
            // earn the Other points, 0.
            var points = new[] { 0, 1, 2, 3, 4, 5, 6, 7 }.Select(s => EditScoreHolePage.Get_StablefordPoints(format, 4, s)).ToArray();
            Assert.Equal(new[] { 6, 5, 4, 3, 2, 1, 0, 0 }, points);
            // Par 0 or no format gives no points.
            Assert.Equal(0, EditScoreHolePage.Get_StablefordPoints(format, 0, 3));
            Assert.Equal(0, EditScoreHolePage.Get_StablefordPoints(null, 4, 3));
        }

        [Fact]
        public void GpsPositionMeasuresDistanceBearingAndDestination()
        {
            var tee = new GpsPosition(51.5000, -0.1200);
            // 0.4 is in kilometres: the check below measures 400 metres.
            var green = tee.GetDestinationPoint(90, 0.4);
            Assert.Equal(400, tee.HaversineDistanceMeters(green), 0);
            Assert.Equal(90, tee.Bearing(green), 0);
            // The way back comes out as -90 rather than 270.
            Assert.Equal(-90, green.Bearing(tee), 0);
            // A null target measures 0.
            Assert.Equal(0, tee.HaversineDistanceMeters(null));
        }

        [Fact]
        public void AppSettingsPointTheApiAtThisMachine()
        {
            // The app's API setting is the local address the test server starts on.
            Assert.Equal("http://127.0.0.1:5180", AppSettingsManager.Settings["ApiPath"]);
            Assert.EndsWith("/", AppSettingsManager.Settings["PhotoPath"]);
        }
    }
}
