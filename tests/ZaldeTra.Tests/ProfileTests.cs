/*
 * Tests of the profile, handicap and statistics features, run two ways. The first five tests drive
 * the app on a phone through PhoneFixture while they set up other accounts and rounds through the
 * Api helpers, as another device would. They then check the screen text and the server's Store.
 * The last three tests build rounds straight into a new Store with the local Round helper and
 * check its computed results with no phone or server. Each phone test makes and disposes its own
 * fixture, so no state carries from one test to the next.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using ApiServer;
using SkiaSharp;
using Xunit;

namespace ZaldeTra.Tests
{
    public class ProfileTests
    {
        [Fact]
        public void ProfileShowsCountsHandicapAndCareerStatisticsFromTheRounds()
        {
            using (var phone = new PhoneFixture())
            {
                var ann = Api.Register("ann@example.com");
                var bob = Api.Register("bob@example.com", "Bob");
                // Bob follows Ann, so Ann's profile shows one follower and follows no one.
                Api.Post("togglefollow", new { followId = ann.Id }, bob.Token);
                for (var i = 0; i < 3; i++)
                {
                    // Api.Hole(h, h % 2) puts one over on the nine odd holes, so each round is 81
                    // on par 72, played 10, 11 and 12 days ago.
                    Api.Round(ann.Token, 10 + i, h => Api.Hole(h, h % 2));
                }
                phone.SignIn("ann@example.com");

                var screen = phone.Press("Profile");

                Assert.Contains("label: Ann Lee", screen);
                // The counts are checked with their label on the line above, so the indentation of
                // the screen text is part of the match.
                Assert.Contains("label: Followers\n  label: 1", screen);
                Assert.Contains("label: Following\n  label: 0", screen);
                // 81 on 71.5 / 125: differential 8.6, three rounds: the lowest less 2.
                Assert.Contains("label: Handicap\n  label: 6.6", screen);
                Assert.Contains("label: License tier\nlabel: Free", screen);
                // Nine pars on the even holes and nine bogeys on the odd ones split 50/50, and
                // every hole has two putts.
                Assert.Contains("chart DonutChart: Eagles and birdies 0.0%, Pars 50.0%, Bogeys 50.0%, Double bogeys 0.0%, Others 0.0%", screen);
                Assert.Contains("chart DonutChart: Less than 2 putts 0.0%, 2 putts 100.0%, 2+ putts 0.0%", screen);
                // Api.Hole marks odd holes as fairway hit and even holes as missed left, so hits
                // and left are half each and right is zero.
                Assert.Contains("label: 50.0%\nlabel: 50.0%\nlabel: 0.0%\nlabel: Left", screen);
                // The odd holes also hit the green, which gives 9 fairways and 9 greens a round.
                Assert.Contains("label: Fairways\nlabel: 9.00\nlabel: GIR\nlabel: 9.00", screen);
            }
        }

        [Fact]
        public void EditedProfileIsSavedOnTheServerAndShownOnTheProfile()
        {
            using (var phone = new PhoneFixture())
            {
                Api.Register("ann@example.com");
                phone.SignIn("ann@example.com");
                phone.Press("Profile");
                phone.Tap("button: Edit profile");
                phone.Type("entry (Last name)", "Smith");
                phone.Run($"pick {phone.Number("picker (Country)")} Ireland");
                phone.Run($"pick {phone.Number("picker (Region)")} Leinster");
                phone.Type("entry (City)", "Dublin");
                phone.Type("editor (Tell other golfers", "Weekend golfer");
                // Number picks the first line holding "switch: off", so this tap and the one below
                // reach two different switches; both end on, as Private and PostScoresToGhin show.
                phone.Tap("switch: off");
                phone.Run($"pick {phone.Number("date picker")} 2025-03-01");
                phone.Run($"pick {phone.Number("picker (Handicap)")} Managed through GHIN");
                phone.Type("entry (GHIN number)", "1234567");
                phone.Type("entry (GHIN password)", "ghinpw");
                phone.Tap("switch: off");
                // Switching back to manual entry keeps the GHIN number and password typed above,
                // as the server check shows.
                phone.Run($"pick {phone.Number("picker (Handicap)")} Manually entered");
                // The override value goes into the entry with an empty placeholder and is then
                // shown as the handicap.
                phone.Type("entry ()", "12.5");
                // The switch sits on the line after its "Show putts" label, so the label's text
                // can't find its number. Turning it off hides the Putting section of the profile.
                phone.Run("tap " + Regex.Match(phone.Phone.Screen, @"Show putts\n\[(\d+)\]").Groups[1].Value);
                var screen = phone.Tap("toolbar: Save");

                Assert.Contains("label: Ann Smith", screen);
                Assert.Contains("label: Handicap\n  label: 12.5", screen);
                Assert.DoesNotContain("label: Putting", screen);
                // Read under the store's gate, as a request would read it.
                var u = phone.OnServer(s => s.FindEmail("ann@example.com"));
                Assert.Equal(("IE", "IE-L", "Leinster", "Dublin", "Weekend golfer", true), (u.CountryCode, u.RegionCode, u.RegionName, u.City, u.Summary, u.Private));
                Assert.Equal(("OV", "1234567", "ghinpw", true, false), (u.HandicapMode, u.HandicapNumber, u.GhinPassword, u.PostScoresToGhin, u.ShowStatPutts));
                Assert.Equal(new DateTime(2025, 3, 1), u.HandicapStartDate);
                screen = phone.TapNear("label: Handicap");
                Assert.Contains("label: 12.5\nlabel: Handicap is overridden", screen);
            }
        }

        [Fact]
        public void NewPortraitIsUploadedAndShownOnTheProfile()
        {
            using (var phone = new PhoneFixture())
            {
                Api.Register("ann@example.com");
                phone.SignIn("ann@example.com");
                phone.Press("Profile");
                phone.Tap("image: https://portraits.example");
                // A 300 by 200 red picture becomes the photo picker's next answer.
                phone.Run(phone.Photo(300, 200, SKColors.Red));
                phone.Tap("glyph f87c");
                phone.Tap("glyph f2f9");
                var screen = phone.Tap("button: Save");

                // Both the portrait key and the stored bytes are read in one gated call.
                var (key, bytes) = phone.OnServer(s => (s.FindEmail("ann@example.com").PortraitKey, s.Portraits.GetValueOrDefault(s.FindEmail("ann@example.com").PortraitKey)));
                // On the profile the thumbnail can be tapped; the edit page below shows the same
                // URL without " (tap)".
                Assert.Contains("/images/Portraits/Thumb/" + key + " (tap)", screen);
                using (var png = SKBitmap.Decode(bytes))
                {
                    // The wider-than-tall upload is stored square at its shorter side, 200 by 200.
                    Assert.Equal((200, 200), (png.Width, png.Height));
                }
                Assert.Contains("/images/Portraits/Thumb/" + key + "\n", phone.Tap("button: Edit profile"));
            }
        }

        // The differential column of the handicap list, newest first; used ones end in *.
        static string[] Diffs(string screen) => Regex.Matches(screen, @"  label: ([\d.]+\*?)\n(?=\[|$)").Select(m => m.Groups[1].Value).ToArray();

        [Fact]
        public void HandicapHistoryShowsTheIndexAndTheDifferentialsUsed()
        {
            using (var phone = new PhoneFixture())
            {
                var ann = Api.Register("ann@example.com");
                for (var i = 0; i < 3; i++)
                {
                    Api.Round(ann.Token, 10 + i, h => Api.Hole(h, h % 2));
                }
                var bob = Api.Register("bob@example.com", "Bob");
                // 81, 84, 78 and 87 on 71.5 / 125: differentials 8.6, 11.3, 5.9, 14.0; four rounds: the lowest less 1.
                foreach (var (over, days) in new[] { (9, 40), (12, 30), (6, 20), (15, 10) })
                {
                    // h <= over gives exactly `over` holes one over par, for 81, 84, 78 and 87
                    // played 40, 30, 20 and 10 days ago.
                    Api.Round(bob.Token, days, h => Api.Hole(h, h <= over ? 1 : 0));
                }
                phone.SignIn("bob@example.com");
                phone.Press("Profile");
                var screen = phone.TapNear("label: Handicap");

                // 5.9 less 1 gives 4.9.
                Assert.Contains("label: Current handicap index\nlabel: 4.9", screen);
                // Newest first, so the list is 14 (10 days ago), 5.9, 11.3, 8.6. Only the lowest
                // is marked used, and 14.0 is shown as "14".
                Assert.Equal(new[] { "14", "5.9*", "11.3", "8.6" }, Diffs(screen));
                phone.Run("back");
                phone.Tap("toolbar: Find friends");
                // This taps the first radio button that is not selected, before the search for
                // Ann.
                phone.Tap("radio: ( )");
                phone.Run($"search {phone.Number("search")} Ann");
                phone.TapNear("Ann Lee");
                screen = phone.TapNear("label: Handicap");
                // Ann's three rounds of 81 each give 8.6. The lowest less 2 is 6.6, and only one
                // of the equal differentials is marked used.
                Assert.Contains("label: Current handicap index\nlabel: 6.6", screen);
                Assert.Equal(new[] { "8.6*", "8.6", "8.6" }, Diffs(screen));
            }
        }

        [Fact]
        public void GameAnalysisShowsTheScoringSummaryOfTheChosenCourseAndPeriod()
        {
            using (var phone = new PhoneFixture())
            {
                var ann = Api.Register("ann@example.com");
                Api.Round(ann.Token, 5, h => Api.Hole(h, h % 2));
                Api.Round(ann.Token, 60, h => Api.Hole(h, 0));
                // This is a 9-hole round on the other course, with every hole one over.
                Api.Round(ann.Token, 3, h => Api.Hole(h, 1), Api.Millbrook, 9);
                phone.SignIn("ann@example.com");
                phone.Press("Profile");
                phone.TapNear("label: Game analysis");
                phone.Run($"pick {phone.Number("picker (): All courses")} Kestrel Hollow Golf Club");
                // The filter leaves out the 60-day-old Kestrel round and the Millbrook round.
                phone.Run($"pick {phone.Number("picker (): Last 10")} Last month");
                var screen = phone.Tap("toolbar: Submit");

                // Only the Kestrel round of 5 days ago: the "All" row and one month.
                Assert.Contains("row:\n  label: All\n  label: 1\n  label: 81.0\n  label: 8.6\n  label: 0.0\n  label: 36.0", screen);
                // Two rows in all: the "All" row and the row of the one month with a round.
                Assert.Equal(2, PhoneFixture.Rows(screen));
                screen = phone.TapNear("label: All");
                Assert.Contains("popup: ScoringSummaryModalPage", screen);
                // Eighteen par 4 holes give a par of 72.0.
                Assert.Contains("label: Count\nlabel: 1\nlabel: Par\nlabel: 72.0", screen);
                Assert.Contains("chart DonutChart: Eagles and birdies 0.0%, Pars 50.0%, Bogeys 50.0%, Double bogeys 0.0%, Others 0.0%", screen);
            }
        }

        // A round of par 4 holes (stroke index = hole number) rated 4 a hole / slope 113, so its differential is the strokes over par;
        // the over strokes go one a hole from the first.
        static ScoreInformation Round(Store store, Guid person, int day, int over, int holes = 18, bool eligible = true)
        {
            // Score spreads the over strokes: for over 22 on 18 holes each hole gets 4 + 1, and
            // holes 1 to 4 get one more. All rounds count from 2024-01-01 plus day, so a larger
            // day means a newer round.
            var r = new ScoreInformation
            {
                PersonId = person, RoundDate = new DateTime(2024, 1, 1).AddDays(day), CourseRating = holes * 4, Slope = 113, HandicapEligible = eligible,
                Scores = Enumerable.Range(1, holes).Select(h => new ScoreListItem { HoleNumber = h, HoleOrder = h, Par = 4, Handicap = h, Score = 4 + over / holes + (h <= over % holes ? 1 : 0) }).ToList()
            };
            // Compute runs before the round is keyed into Rounds, so the stored round already
            // holds its computed values.
            store.Compute(r);
            store.Rounds[r.RoundId = Guid.NewGuid()] = r;
            return r;
        }

        [Fact]
        public void HandicapIndexFollowsTheWorldHandicapSystemTable()
        {
            var store = new Store();
            // Each call uses a new person in the shared store, so earlier calls' rounds don't
            // count.
            double Index(params int[] overs)
            {
                var p = Guid.NewGuid();
                for (var i = 0; i < overs.Length; i++)
                {
                    Round(store, p, i, overs[i]);
                }
                store.HandicapItems(p, out var index);
                return index;
            }

            // Two rounds are too few, so the index stays at 54.0.
            Assert.Equal(54.0, Index(5, 6));
            // With three rounds the lowest, 5, less 2 gives 3.0.
            Assert.Equal(3.0, Index(9, 5, 7));
            // With four rounds the lowest, 5, less 1 gives 4.0.
            Assert.Equal(4.0, Index(9, 5, 7, 8));
            // With six rounds the lowest two, 5 and 6, average 5.5, and less 1 gives 4.5.
            Assert.Equal(4.5, Index(9, 5, 7, 8, 6, 6));
            // With nine rounds the lowest three, 5, 5 and 6, average about 5.33, which gives 5.3.
            Assert.Equal(5.3, Index(9, 5, 7, 8, 6, 6, 7, 9, 5));
            // 22 rounds: the two oldest drop out; the lowest 8 of the last 20 (10 to 29) average 13.5.
            Assert.Equal(13.5, Index(new[] { 1, 1 }.Concat(Enumerable.Range(10, 20)).ToArray()));
            // The lowest, 60, less 2 is 58, which is capped at 54.0.
            Assert.Equal(54.0, Index(60, 61, 62));

            // Two 9-hole rounds in turn make one 18-hole differential; a round not eligible and a lone 9-hole round count for nothing.
            var me = Guid.NewGuid();
            Round(store, me, 0, 4, 9);
            Round(store, me, 1, 0, 18, false);
            Round(store, me, 2, 5, 9);
            Round(store, me, 3, 10);
            Round(store, me, 4, 12);
            Round(store, me, 5, 0, 9);
            var items = store.HandicapItems(me, out var mine);
            // Newest first: 12 and 10, then the 9-hole rounds of 4 and 5 over joined as 9. The
            // 9-hole round of day 5 has no partner and the ineligible round is left out.
            Assert.Equal(new double?[] { 12, 10, 9 }, items.Select(i => i.HandicapDiff));
            Assert.Equal(new[] { false, false, true }, items.Select(i => i.IsUsed));
            // Three differentials: the lowest, 9, less 2 gives 7.0.
            Assert.Equal(7.0, mine);
        }

        [Fact]
        public void RoundDifferentialUsesNetDoubleBogeyAndPlayingConditions()
        {
            var store = new Store();
            var r = Round(store, Guid.NewGuid(), 0, 0);
            foreach (var h in r.Scores.Where(h => h.Handicap <= 3 || h.Handicap == 18))
            {
                // Holes with stroke indexes 1, 3 and 18 score 12 and the hole with index 2 has no
                // score.
                h.Score = h.Handicap == 2 ? null : 12;
            }
            // Course handicap 20: two strokes on stroke indexes 1 and 2, one elsewhere; an unscored hole counts net par.
            r.CourseHandicap = 20;
            store.Compute(r);
            // Net double bogey is par + 2 + strokes received: 4 + 2 + 2 = 8 on index 1, 7 on
            // indexes 3 and 18, and 6 (net par) on the unscored index 2.
            Assert.Equal(new[] { 8, 6, 7, 7 }, r.Scores.Where(h => h.Handicap <= 3 || h.Handicap == 18).Select(h => h.AdjustedScore));
            // Plus 2: a stroke given back on the two easiest holes.
            r.CourseHandicap = -2;
            store.Compute(r);
            // Index 1 and 3 are capped at 6 with no strokes, index 18 gives one back to 5, and
            // unscored index 2 is net par, 4.
            Assert.Equal(new[] { 6, 4, 6, 5 }, r.Scores.Where(h => h.Handicap <= 3 || h.Handicap == 18).Select(h => h.AdjustedScore));
            // No course handicap: par + 5. Adjusted 87 on 72.0 / 130 with playing conditions +1: 113 / 130 x (87 - 72 - 1).
            r.CourseHandicap = null;
            r.Slope = 130;
            r.PlayingConditionsCalc = 1;
            store.Compute(r);
            // Three holes at par + 5 (9 each) plus fifteen at par gives 27 + 60 = 87.
            Assert.Equal(87, r.TotalAdjScore);
            // 113 / 130 x 14 is about 12.17, which rounds to 12.2.
            Assert.Equal(12.2, r.HandicapDifferential);
        }

        [Fact]
        public void CareerStatisticsCountFromTheHolesOfTheRounds()
        {
            var store = new Store();
            var p = Guid.NewGuid();
            var r = Round(store, p, 0, 0, 6);
            // (par, score, putts, fairway, green, chips, sand save)
            var holes = new (int, int?, int?, int, int, int?, int)[] { (4, 4, 2, 1, 1, null, 0), (3, 3, 1, 0, 1, null, 0), (5, null, null, 0, 0, null, 0),
                (4, 5, 1, 2, 0, 1, 2), (4, 4, 1, 3, 0, 1, 1), (4, 7, 3, 0, 0, 2, 0) };
            for (var i = 0; i < 6; i++)
            {
                var h = r.Scores[i];
                (h.Par, h.Score, h.Putts, h.Fairway, h.Green, h.ChipPitchSand, h.SandSave) = holes[i];
            }
            store.Compute(r);
            // The second round has 18 over on 18 holes, so every hole is a bogey of 5.
            Round(store, p, 1, 18);

            var s = store.Stats(p);
            // 23 strokes from the five scored holes of the first round plus 90 make 113. The hole
            // with no score still counts in the 24 holes.
            Assert.Equal((2, 24, 113), (s.TotalRounds, s.TotalHoles, s.TotalScore));
            // Fairway codes 1, 2 and 3 count as hit, left and right; the one par 3 leaves 23
            // fairway holes.
            Assert.Equal((1, 1, 1, 23), (s.FairwayHits, s.FairwayLeft, s.FairwayRight, s.FairwayHoles));
            // Putts 2+1+1+1+3 = 8 over five holes: three under 2, one of 2 and one over 2.
            Assert.Equal((8, 5, 3, 1, 1), (s.Putts, s.PuttsHoles, s.PuttsLess2, s.PuttsEqual2, s.PuttsGreater2));
            // Sand save codes 2 and 1 make two attempts, one of them a save.
            Assert.Equal((2, 2, 1, 2), (s.Greens, s.UpAndDowns, s.SandSaves, s.SandSaveAttempts));
            // Pars on holes 1, 2 and 5, bogeys on hole 4 and all eighteen of the second round, and
            // 3 over on hole 6. The unscored hole is counted apart.
            Assert.Equal((3, 19, 0, 1, 1), (s.Pars, s.Bogeys, s.DoubleBogeys, s.Others, s.NotRecorded));
            // The 21 holes include all eighteen greens missed in the second round; hole 5 is a par
            // after a missed green.
            Assert.Equal((21, 1), (s.ScramblingHoles, s.ScramblingScore));
        }
    }
}
