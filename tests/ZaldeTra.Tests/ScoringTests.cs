/*
 * Drives the app through a simulated phone to check round scoring end to end: setting up a round,
 * scoring holes on the GPS page, the scorecard, resuming or cancelling a round in progress, and
 * submitting and editing a round, plus the server's own score arithmetic. Each UI test creates its
 * own PhoneFixture, signs up, steers screens with Tap, TapNear, Type and Run, and asserts on the
 * screen text those calls return. The round kept on the phone is read back through Current.
 * ServerRound builds a round for the server's Compute directly, so its totals can be checked with
 * no phone at all.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using SkiaSharp;
using Xunit;
using ZaldeTra.Components;
using ZaldeTra.Models;

namespace ZaldeTra.Tests
{
    public class ScoringTests
    {
        // Scores every hole left through the GPS page's next hole, at the proposed values, until the GPS page is left.
        static string ScoreEveryHole(PhoneFixture phone)
        {
            // The condition is checked before each pass, so a screen that is already off the GPS
            // page is returned without any tap.
            var screen = phone.Phone.Screen;
            while (screen.Contains("page: GpsPage"))
            {
                phone.Tap("button: Next");
                // Save returns the next screen, and that screen decides whether the loop goes on;
                // after the last hole it is no longer the GPS page.
                screen = phone.Tap("button: Save");
            }
            return screen;
        }

        /// <summary>
        /// Runs on the phone's thread through Invoke and returns null when no current score record
        /// exists, which lets tests assert that a cancelled or submitted round is gone.
        /// </summary>
        static ScoreInformation Current(PhoneFixture phone) => phone.Phone.Invoke(() =>
        {
            var record = Utilities.GetCurrentScore();
            // ScoreInfo holds the round as JSON, so it is deserialized into the app's model before
            // its fields are compared.
            return record == null ? null : JsonConvert.DeserializeObject<ScoreInformation>(record.ScoreInfo);
        });

        [Fact]
        public void SetupSavesTheRoundAndOpensTheGpsOnItsFirstHole()
        {
            using (var phone = new PhoneFixture())
            {
                phone.SignUp("ann@example.com");
                // PlayCourse returns the setup page, where the tee label shows the full 18-hole
                // rating and slope.
                Assert.Contains("label: Mens White - 70.1/126", phone.PlayCourse("Dublin"));
                // Choosing Back 9 switches the same tee's label to its nine-hole rating and slope.
                Assert.Contains("label: Mens White - 35/127", phone.TapNear("label: Back 9"));
                phone.TapNear("label: Match play");
                phone.TapNear("label: Custom tee");
                phone.Type("entry ()", "Blue");
                // The custom tee entries are addressed by index relative to the first empty entry:
                // +2 takes the slope and +1 takes the rating, as the label checked after Continue
                // confirms.
                phone.Run($"type {phone.Number("entry ()") + 2} 121");
                // A rating that is not a number keeps the popup open.
                phone.Run($"type {phone.Number("entry ()") + 1} high");
                Assert.Contains("popup: CustomTeeModalPage", phone.Tap("button: Continue"));
                // Output is the phone's log, and a line starting with "crash" would mean the bad
                // rating threw instead of being refused.
                Assert.DoesNotContain(phone.Phone.Output, l => l.StartsWith("crash"));
                phone.Run($"type {phone.Number("entry ()") + 1} 34.2");
                Assert.Contains("label: Blue - 34.2/121", phone.Tap("button: Continue"));
                // The entry showing 54 is replaced with 12.4, the value the handicap arithmetic
                // below uses.
                phone.Type("entry (): 54", "12.4");
                var screen = phone.Tap("toolbar: Save");

                Assert.Contains("page: GpsPage", screen);
                // The GPS starts at hole 10 because the back nine was chosen.
                Assert.Contains("button: Hole #10", screen);
                var round = Current(phone);
                // The stored codes follow the choices made on setup: back nine, match play, and
                // the custom tee with its typed rating and slope.
                Assert.Equal(("B9", "MP", "Blue", 34.2, 121), (round.HoleTypeCode, round.PlayTypeCode, round.TeeName, round.CourseRating, round.Slope));
                // 12.4 / 2 * 121 / 113 + (34.2 - 36) = 4.84
                Assert.Equal(5, round.CourseHandicap);
                // Only the nine holes played are kept, numbered 10 through 18 in order.
                Assert.Equal(Enumerable.Range(10, 9), round.Scores.Select(s => s.HoleNumber));
            }
        }

        [Fact]
        public void SetupAsksForTheHolesPlayedAndBeforeSavingWithoutATee()
        {
            using (var phone = new PhoneFixture())
            {
                phone.SignUp("ann@example.com");
                phone.PlayCourse("Hilliard");
                // Saving with no tee selected asks for confirmation instead of saving at once.
                Assert.Contains("No tee is selected. Submit anyway?", phone.Tap("toolbar: Save"));
                Assert.Contains("page: GpsPage", phone.Run("answer Continue"));
                var round = Current(phone);
                // With no tee there is no rating, and the course handicap stays at 54.
                Assert.Equal(("9O", "None", null, 54), (round.HoleTypeCode, round.TeeName, round.CourseRating, round.CourseHandicap));

                // CloseGps leaves the GPS page, and the round stays current, as the check after
                // the refused save shows.
                phone.CloseGps();
                // The 18-hole course offers no "9 holes once", the choice remembered from the last round.
                Assert.DoesNotContain("(o)", phone.PlayCourse("Dublin").Split("label: Type of play")[0]);
                // With no valid hole choice the save is refused with a plain alert, not a
                // confirmation.
                Assert.Contains("alert: Submit\n  Please select the holes played.", phone.Tap("toolbar: Save"));
                Assert.Contains("page: SetupScorePage", phone.Run("answer OK"));
                // The refused save changed nothing: the round from the first course is still the
                // current one.
                Assert.Equal("9O", Current(phone).HoleTypeCode);
            }
        }

        [Fact]
        public void PartnersAreOfferedAboveLicenceLevelZeroAndKeptInTheRound()
        {
            using (var phone = new PhoneFixture())
            {
                phone.SignUp("ann@example.com");
                // OnServer runs the lambda against the test server's store; a second user is added
                // and the signed-in user is made to follow them.
                phone.OnServer(store =>
                {
                    var ann = store.FindEmail("ann@example.com");
                    var bob = store.AddUser("bob@example.com", "Bob", "Ray", "secret1");
                    store.Follows.Add(new ApiServer.Follow { Follower = ann.UserId, Followee = bob.UserId });
                });
                // At licence level zero the setup page shows no second-player field.
                Assert.DoesNotContain("Player 2", phone.PlayCourse("Dublin"));

                phone.Run("back");
                phone.Store.SetLicenseLevel("ann@example.com", 1);
                // The Profile tab refreshes the signed-in user the app keeps.
                phone.Press("Profile");
                phone.PlayCourse("Dublin");
                // The element two past the Player 2 entry opens a list of followed users.
                Assert.Contains("label: Bob Ray", phone.Run($"tap {phone.Number("entry (Player 2)") + 2}"));
                Assert.Contains("entry (Player 2): Bob Ray", phone.TapNear("label: Bob Ray"));
                phone.Tap("toolbar: Save");
                phone.Run("answer Continue");
                var round = Current(phone);
                // Picking a partner turns on group scoring, and the partner is stored with a
                // handicap of 54.0.
                Assert.Equal((true, "Bob Ray", 54.0), (round.GroupScoring, round.Player2Name, round.Player2Handicap));
                // The hole editor then shows the partner, so their score can be entered alongside.
                Assert.Contains("label: Bob Ray", phone.Tap("button: Next"));
            }
        }

        [Fact]
        public void ScoringEachHoleKeepsTheRoundAndTheLastHoleOpensTheSubmitPage()
        {
            using (var phone = new PhoneFixture())
            {
                phone.SignUp("ann@example.com");
                // The bag is changed on the server only, and pressing Profile afterwards brings it
                // into the app before the course is played.
                phone.OnServer(store => store.UpdateBag(store.FindEmail("ann@example.com"), new List<ApiServer.SelectedEquipmentItem>
                {
                    new ApiServer.SelectedEquipmentItem { EquipmentID = new Guid("e0000000-0000-4000-8000-000000000001"), EquipmentSubType = "10.5 degree" },
                    new ApiServer.SelectedEquipmentItem { EquipmentID = new Guid("e0000000-0000-4000-8000-00000000000b"), EquipmentSubType = "7 Iron" }
                }));
                phone.Press("Profile");
                phone.PlayCourse("Hilliard");
                phone.TapNear("label: Mens White");
                phone.Tap("toolbar: Save");
                Assert.Contains("label: Edit score - Hole #1", phone.Tap("button: Next"));
                // Course handicap 25 (index 54, half for nine holes) gives hole 1 (stroke index 3) three strokes: net 2 on a par 4.
                Assert.Contains("label: 4 Stableford pts", phone.Tap("button: +"));
                // The fairway button changes its label on each tap.
                Assert.Contains("button: Hit", phone.Tap("button: Miss"));
                phone.Type("entry ()", "240");
                phone.TapNear("Talon 460");
                // The drive and approach clubs come from the bag set above; the second match for
                // the approach club is picked (index 1), and the two are expected to be stored as
                // 1 and 2.
                phone.TapNear("Players Cavity", 1);
                Assert.Contains("button: Hole #2", phone.Tap("button: Save"));
                var hole = Current(phone).Scores[0];
                // The proposed 4 on this par 4 plus one tap of + gives 5, with 240 the typed drive
                // distance; Entered marks the hole as scored.
                Assert.Equal((5, 2, 1, 240, 1, 2, 4, true), (hole.Score, hole.Putts, hole.Fairway, hole.DriveDistance, hole.DriveClub, hole.ApproachClub, hole.StablefordPoints, hole.Entered));

                var screen = ScoreEveryHole(phone);
                Assert.Contains("page: SubmitScorePage", screen);
                // The trailing newline keeps 35 from matching a longer number such as 350.
                Assert.Contains("label: 35\n", screen);
                // Every hole counts as entered once the loop has saved them all, including the
                // ones left at their proposed values.
                Assert.All(Current(phone).Scores, s => Assert.True(s.Entered));
                Assert.DoesNotContain(phone.Phone.Output, l => l.StartsWith("crash"));
            }
        }

        [Fact]
        public void TheScorecardShowsTheFrontAndBackNine()
        {
            using (var phone = new PhoneFixture())
            {
                phone.SignUp("ann@example.com");
                phone.PlayCourse("Dublin");
                phone.Tap("toolbar: Save");
                phone.Run("answer Continue");
                phone.Tap("button: Next");
                phone.Tap("button: Save");
                var screen = phone.Menu("Scorecard");

                Assert.Contains("page: ViewScorecardPage \"Kestrel Hollow Golf Club", screen);
                // The scorecard opens on the front nine, so the Hole row starts at 1.
                Assert.Contains("label:  Hole\nlabel: 1\n", screen);
                Assert.Contains("label:  Score\nlabel: 54\nlabel: 4\n", screen);
                Assert.Contains("label: Out\n", screen);
                // The Back option switches the card to holes 10 onward, totalled as In instead of
                // Out.
                screen = phone.TapNear("label: Back");
                Assert.Contains("label:  Hole\nlabel: 10\n", screen);
                Assert.Contains("label: In\n", screen);
                // The log must record the orientation being set to Unspecified while the scorecard
                // is shown.
                Assert.Contains("screen orientation: Unspecified", phone.Phone.Output);
            }
        }

        [Fact]
        public void ARoundInProgressIsResumedAfterARestartOrCancelled()
        {
            using (var phone = new PhoneFixture())
            {
                phone.SignUp("ann@example.com");
                phone.PlayCourse("Hilliard");
                phone.Tap("toolbar: Save");
                phone.Run("answer Continue");
                phone.Tap("button: Next");
                phone.Tap("button: Save");
                // The phone is switched off and on again with the same app data.
                phone.Phone.Dispose();
                // Start relaunches the app on the same data; the round saved before the shutdown
                // is offered on the course page.
                var screen = phone.Start();
                Assert.Contains("page: FindCoursePage", screen);
                Assert.Contains("label: Resume existing round?", screen);

                screen = phone.Tap("button: Resume");
                Assert.Contains("page: GpsPage", screen);
                // The GPS resumes at hole 2 because hole 1 was saved before the restart.
                Assert.Contains("button: Hole #2", screen);
                Assert.True(Current(phone).Scores[0].Entered);

                phone.Tap("button: Back");
                // Leaving the GPS asks first; after Yes the course page still offers to resume.
                Assert.Contains("label: Resume existing round?", phone.Run("answer Yes"));
                // Cancel drops the round, and Current confirms that no score record is left.
                Assert.DoesNotContain("Resume existing round?", phone.Tap("button: Cancel"));
                Assert.Null(Current(phone));

                // A round whose course can no longer be loaded is not resumed, and the page stays usable.
                phone.PlayCourse("Hilliard");
                phone.Tap("toolbar: Save");
                phone.Run("answer Continue");
                phone.CloseGps();
                // The Stored view is found next to its label, and the stored course is removed
                // from the phone and then from the server, so resuming has no course to load.
                phone.Run($"toggle {phone.Near("label: Stored")}");
                phone.TapNear("label: Millbrook Nine");
                phone.Run("answer Remove course");
                phone.OnServer(s => s.Courses.RemoveAll(c => c.CourseId == Guid.Parse(Api.Millbrook)));
                screen = phone.Tap("button: Resume");
                // The app stays on the tabs instead of opening the GPS, and the banner remains.
                Assert.StartsWith("tabs:", screen);
                Assert.Contains("label: Resume existing round?", screen);

                // Playing without scoring drops the round in progress, and its banner with it.
                phone.PlayCourse("Kestrel", "Play golf");
                phone.CloseGps();
                Assert.DoesNotContain("Resume existing round?", phone.Phone.Screen);
            }
        }

        [Fact]
        public void SubmittingTheRoundStoresItWithPhotoAndReviewAndShowsItInTheFeed()
        {
            using (var phone = new PhoneFixture())
            {
                phone.SignUp("ann@example.com");
                phone.PlayCourse("Hilliard");
                phone.TapNear("label: Mens White");
                phone.Tap("toolbar: Save");
                phone.Tap("button: Next");
                // Only hole 1 is saved; every other hole stays unscored.
                phone.Tap("button: Save");
                var screen = phone.Menu("Submit score");
                // Each unscored hole is listed as a tappable row, starting from hole 2.
                Assert.Contains("label: No score entered for some holes\n[9] tap:\n  label: Hole 2 - Par 3\n", screen);
                Assert.Contains("label: Hole 9 - Par 4\nlabel: Course review", screen);

                // The slope entry is found by its current value, 112, and changed to 113.
                phone.Type("entry (): 112", "113");
                phone.Type("editor (Enter notes)", "Windy day");
                // Photo builds a command that Run executes, and the taps that follow choose that
                // picture through the picker.
                phone.Run(phone.Photo(64, 48, SKColors.SeaGreen));
                phone.Tap("button: Choose photo");
                // The icon button is addressed by its glyph code.
                phone.Tap("image button: glyph f87c");
                Assert.Contains("image: stream", phone.Tap("button: Save"));
                phone.Run($"toggle {phone.Number("switch: off")}");
                phone.Run($"tap {phone.Number("editor ()") - 1}");
                // Missing holes make the submit ask for confirmation.
                Assert.Contains("alert: Submit score\n  Some holes have no score. Submit anyway?", phone.Tap("toolbar: Submit"));
                screen = phone.Run("answer Continue");

                Assert.Contains("page: NewsFeedPage", screen);
                // The feed card shows the course, its city and region, the total of 4 from the one
                // scored hole, and the uploaded photo served by the local test server.
                Assert.Contains("label: Millbrook Nine\n    label: Hilliard, Ohio\n    label: 4\n    image: http://127.0.0.1", screen);
                Assert.Contains("label: Windy day", screen);
                Assert.DoesNotContain("ZaldeTra GPS", screen);
                Assert.Null(Current(phone));
                phone.OnServer(store =>
                {
                    var round = store.Rounds.Values.Single();
                    // The server keeps the tee and rating from setup, the edited slope 113, the
                    // notes, the total from the single scored hole, and one photo.
                    Assert.Equal(("White", 32.4, 113, "Windy day", 4, 1), (round.TeeName, round.CourseRating, round.Slope, round.Notes, round.TotalScore, store.Photos.Count));
                    // The server keeps one course review, with an overall rating of 5.
                    Assert.Equal(5, store.Reviews.Single().Review.Overall);
                });
            }
        }

        [Fact]
        public void EditingASubmittedRoundSavesItAndRefreshesTheScorePage()
        {
            using (var phone = new PhoneFixture())
            {
                phone.SignUp("ann@example.com");
                phone.PlayCourse("Hilliard");
                phone.TapNear("label: Mens White");
                phone.Tap("toolbar: Save");
                phone.Tap("button: Next");
                phone.Tap("button: Save");
                phone.Menu("Submit score");
                phone.Tap("toolbar: Submit");
                phone.Run("answer Continue");
                // The submitted round is opened from its card in the feed.
                phone.TapNear("label: Millbrook Nine");
                var screen = phone.Tap("toolbar: Edit");
                Assert.Contains("page: EditScorePage", screen);

                phone.Run($"pick {phone.Number("date picker")} 2024-05-01");
                phone.Type("entry (): 112", "116");
                phone.Type("editor (Enter notes)", "Second nine was wet");
                phone.TapNear("label: Hole 1 - Par 4");
                phone.Tap("button: +");
                // Tapping + once raises hole 1 from 4 to 5, and the list shows the new score as
                // soon as the hole is saved.
                Assert.Contains("label: Hole 1 - Par 4\n  label: 5\n", phone.Tap("button: Save"));
                phone.Run(phone.Photo(64, 48, SKColors.SeaGreen));
                phone.Tap("button: Choose photo");
                phone.Tap("image button: glyph f87c");
                phone.Tap("button: Save");
                screen = phone.Tap("toolbar: Save");

                Assert.Contains("page: ViewScorePage", screen);
                // The total follows the edited hole, and the new photo is shown with it.
                Assert.Contains("label: 5\n[3] image: http://127.0.0.1", screen);
                Assert.Contains("label: Second nine was wet\nlabel: Date\nlabel: 01 May 2024\n", screen);
                Assert.Contains("label: Slope\nlabel: 116\n", screen);
                // Career statistics are worked out again from the one edited round.
                Assert.Contains("label: Career\nlabel: Score\nlabel: 5\n", screen);
                phone.OnServer(store =>
                {
                    var round = store.Rounds.Values.Single();
                    Assert.Equal((116, 5, 1), (round.Slope, round.TotalScore, store.Photos.Count));
                });
                // The scorecard's Score row starts with 25, then shows hole 1's edited 5.
                Assert.Contains("label:  Score\nlabel: 25\nlabel: 5\n", phone.Tap("toolbar: Scorecard"));

                // A save the server refuses keeps the edit page open and says so.
                phone.Run("back");
                phone.Tap("toolbar: Edit");
                // Clearing the server's sessions makes it refuse the next save.
                phone.OnServer(s => s.Sessions.Clear());
                Assert.StartsWith("alert: Error\n  There was a problem saving your score.", phone.Tap("toolbar: Save"));
                Assert.Contains("page: EditScorePage", phone.Run("answer Close"));
            }
        }

        // 18 par-4 holes played back nine first, stroke index = play order; hole 1 scored 12, hole 3 scored 9, hole 18 not scored, the rest 5.
        static ApiServer.ScoreInformation ServerRound(int? courseHandicap, int? slope)
        {
            // "18R" is the hole type code that Compute names "18 holes, back nine first".
            var round = new ApiServer.ScoreInformation { CourseHandicap = courseHandicap, CourseRating = 71.8, Slope = slope, HoleTypeCode = "18R" };
            // Scores are keyed on HoleOrder i, and HoleNumber maps order 1 to hole 10, order 9 to
            // hole 18 and order 10 to hole 1. So the 12 goes to hole 10, the 9 to hole 12, and
            // order 18, which is hole 9, is left unscored.
            round.Scores = Enumerable.Range(1, 18).Select(i => new ApiServer.ScoreListItem
            {
                HoleOrder = i, HoleNumber = (i + 8) % 18 + 1, Par = 4, Handicap = i, Score = i == 1 ? 12 : i == 3 ? 9 : i == 18 ? null : 5, StablefordPoints = 1
            }).ToList();
            // Compute fills the totals in place on the round it is given; a new Store is enough to
            // call it.
            new ApiServer.Store().Compute(round);
            return round;
        }

        [Fact]
        public void TheServerCapsHolesAtNetDoubleBogeyAndGivesTheDifferential()
        {
            // Course handicap 20: a stroke on every hole, two on stroke indexes 1-2; net double bogey caps 12 at 8 and 9 at 7, the unscored hole counts net par 5.
            var round = ServerRound(20, 130);
            // The first nine in play order is 12 + 9 + seven 5s = 56, and the second is eight 5s =
            // 40. After the cap the first nine is 8 + 7 + 35 = 50, and the second is 40 + 5 = 45
            // for net par on the unscored hole. The points are 1 per hole, so 9 for the first nine
            // and 18 in all.
            Assert.Equal((56, 40, 96, 50, 45, 95, 9, 18), (round.Front9Score, round.Back9Score, round.TotalScore, round.Front9AdjScore, round.Back9AdjScore, round.TotalAdjScore, round.Front9Points, round.TotalPoints));
            // The 15 bogeys are the scored 5s on par 4s: 17 scored holes minus the 12 and the 9.
            Assert.Equal((18, 1, 15, "18 holes, back nine first"), (round.Holes, round.NotRecorded, round.Bogeys, round.HoleTypeName));
            // 113 / 130 * (95 - 71.8) = 20.17
            Assert.Equal(20.2, round.HandicapDifferential);

            // Without a course handicap the cap is par + 5 and an unscored hole counts par: 9 + 9 + 75 + 4.
            round = ServerRound(null, 130);
            // 113 / 130 * (97 - 71.8) = 21.90, which rounds to 21.9.
            Assert.Equal((97, 21.9), (round.TotalAdjScore, round.HandicapDifferential));
            // With no slope the differential cannot be worked out, so it stays null.
            Assert.Null(ServerRound(20, null).HandicapDifferential);
        }
    }
}
