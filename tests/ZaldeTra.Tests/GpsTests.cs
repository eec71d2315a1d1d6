/*
 * Exercises the GPS page during a round: opening it, its views and menus, hole changes,
 * auto-detection and auto-advance, the drawn map, shot measuring, permission handling, closing,
 * and the background notification. Play is the common way in: it optionally sets the distance
 * unit, then picks a course and play mode and gives consent. Most tests then feed geo fix commands
 * and read distances, labels or output lines from the screen. AccuracyLine and the map snapshots
 * read the live page through Phone.Invoke instead of the screen text.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using ApiServer;
using SkiaSharp;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;

namespace ZaldeTra.Tests
{
    public class GpsTests
    {
        /// <summary>
        /// A fix on hole 1 used by several tests; in meters it lies 179 from the fix the Mark test
        /// takes first.
        /// </summary>
        const string Hole1 = "geo fix 40.1166 -83.1726 4";

        // From the tabs: the settings given, then the course found by name on the Play tab and played as chosen; GpsPage opens.
        static string Play(PhoneFixture phone, string unit = null, string course = "Kestrel", string choice = "Play golf")
        {
            // The settings page shows one picker set to meters or yards; its control number is
            // read from the screen rather than fixed.
            if (unit != null)
            {
                phone.Settings();
                phone.Run($"pick {Regex.Match(phone.Phone.Screen, @"\[(\d+)\] picker \(\): (meters|yards)").Groups[1].Value} {unit}");
                phone.Run("back");
            }
            phone.FindCourse(course);
            // Taps the first result row.
            phone.Tap("row:");
            phone.Run($"answer {choice}");
            // Each fixture is a new phone, so background consent has not been given yet and its
            // alert is answered here.
            return phone.Run("answer Consent");
        }

        /// <summary>
        /// Finds the BoxView named LineGpsAccuracy on the top page of the navigation stack and
        /// returns its background colour.
        /// </summary>
        static Color AccuracyLine(PhoneFixture phone) =>
            phone.Phone.Invoke(() => Application.Current.MainPage.Navigation.NavigationStack.Last().FindByName<BoxView>("LineGpsAccuracy").BackgroundColor);

        [Fact]
        public void PlayGolfOpensHoleOneAndStartsTheService()
        {
            using (var phone = new PhoneFixture())
            {
                phone.SignUp("ann@example.com");
                var screen = Play(phone);

                Assert.Contains("page: GpsPage", screen);
                Assert.Contains("button: Hole #1", screen);
                // Starting the round starts the foreground service with its notification and
                // updates every 5 seconds.
                Assert.Contains("foreground service GpsServiceDroid, notification 34532: ZaldeTra GPS: Location service starting", phone.Phone.Output);
                Assert.Contains("gps updates: every 5000 ms", phone.Phone.Output);
            }
        }

        [Fact]
        public void ACourseThatFailsToLoadIsNotPlayed()
        {
            using (var phone = new PhoneFixture())
            {
                phone.SignUp("ann@example.com");
                phone.FindCourse("Kestrel");
                // Removes the first server course after the search has listed it, so loading the
                // tapped course fails when play starts.
                phone.OnServer(s => s.Courses.RemoveAt(0));
                phone.Tap("row:");
                phone.Run("answer Play golf");

                Assert.Contains("alert: Play golf\n  The course could not be loaded.", phone.Run("answer Consent"));
                Assert.Contains("page: FindCoursePage", phone.Run("answer OK"));
                // No line in the output may show a foreground service starting.
                Assert.DoesNotContain(phone.Phone.Output, l => l.StartsWith("foreground service"));
            }
        }

        [Fact]
        public void AFixShowsTheGreenDistancesInTheUsersUnitAndTooFarBeyond1000()
        {
            using (var phone = new PhoneFixture())
            {
                phone.SignUp("ann@example.com");
                Play(phone, unit: "yards");
                phone.Menu("Equipment view");

                // In yards, the three green distances read 180, 195 and 210.
                var screen = phone.Run(Hole1);
                Assert.Contains("label: 180\nlabel: 195\nlabel: 210\n", screen);
                Assert.DoesNotContain("Distance too far", screen);
                Assert.Equal(Color.FromHex("#267F00"), AccuracyLine(phone));

                // A fix far from the hole replaces each distance with -- and shows the too-far
                // label; the accuracy line also changes colour.
                screen = phone.Run("geo fix 40.0811 -83.1478 20");
                Assert.Contains("label: --\nlabel: --\nlabel: --\n", screen);
                Assert.Contains("label: Distance too far", screen);
                Assert.Equal(Color.FromHex("#FF0000"), AccuracyLine(phone));
            }
        }

        [Fact]
        public void TheViewButtonCyclesTheViewsAndTheMenuChoiceIsRemembered()
        {
            using (var phone = new PhoneFixture())
            {
                phone.SignUp("ann@example.com");
                Play(phone);

                // Each View tap moves to the next view, and the fourth reaches the drawn canvas.
                Assert.Contains("label: Green (1/3)", phone.Tap("button: View"));
                Assert.Contains("  label: Fairway bunker right", phone.Tap("button: View"));
                Assert.Contains("label: Middle\nlabel: Back\n", phone.Tap("button: View"));
                Assert.Contains("canvas 360x680 (tap, pinch, pan)", phone.Tap("button: View"));

                // The menu jumps straight to a view, and after closing and replaying, the page
                // reopens on that chosen view.
                Assert.Contains("  label: Fairway bunker right", phone.Menu("List view"));
                phone.Run("back");
                phone.Run("answer Yes");
                phone.Tap("row:");
                Assert.Contains("  label: Fairway bunker right", phone.Run("answer Play golf"));
            }
        }

        [Fact]
        public void HolesChangeByPrevNextWithWrapAroundThePickerAndAutoDetect()
        {
            using (var phone = new PhoneFixture())
            {
                phone.SignUp("ann@example.com");
                Play(phone);

                // Prev from hole 1 wraps to 18, and Next from 18 wraps back to 1. The newline
                // keeps Hole #1 from also matching Hole #18 or #10.
                Assert.Contains("button: Hole #18", phone.Tap("button: Prev"));
                Assert.Contains("button: Hole #1\n", phone.Tap("button: Next"));
                phone.Tap("button: Hole #");
                Assert.Contains("button: Hole #5", phone.TapNear("label: Hole 5 - Par 4"));

                // This fix lies on hole 12, which Auto detect in the hole picker then selects.
                phone.Run("geo fix 40.11104 -83.17849");
                phone.Tap("button: Hole #");
                Assert.Contains("button: Hole #12", phone.TapNear("label: Auto detect"));
            }
        }

        [Fact]
        public void AutoDetectPicksTheHolesOrderInTheRoundWhenANineIsPlayedTwice()
        {
            using (var phone = new PhoneFixture())
            {
                phone.SignUp("ann@example.com");
                Play(phone, course: "Millbrook", choice: "Play golf with scoring");
                // Nine holes twice makes an 18-hole round, so each hole has two positions in it.
                phone.TapNear("label: 9 holes twice");
                phone.TapNear("White");
                phone.Tap("toolbar: Save");
                phone.Tap("button: Hole #");
                // Hole 2 (11) is hole 2 on its second pass, the round's 11th position.
                phone.TapNear("label: Hole 2 (11) - Par 3");

                phone.Run("geo fix 40.08544 -83.15221");
                phone.Tap("button: Hole #");
                Assert.Contains("button: Hole #3", phone.TapNear("label: Auto detect"));
                // The saved current hole is the round position: after position 11, hole 3 is
                // position 12, not 3.
                Assert.Equal(12, phone.Phone.Invoke(() => Preferences.Get("gps_current_hole", 0)));

                // In a Back 9 round, a fix on a front-nine hole keeps the hole shown, and Next scores that hole.
                phone.CloseGps();
                phone.PlayCourse("Kestrel");
                phone.TapNear("label: Back 9");
                phone.TapNear("White");
                phone.Tap("toolbar: Save");
                phone.Tap("button: Hole #");
                phone.TapNear("label: Hole 13 - Par 5");
                phone.Run("geo fix 40.11456 -83.16134");
                phone.Tap("button: Hole #");
                Assert.Contains("button: Hole #13", phone.TapNear("label: Auto detect"));
                Assert.Contains("Hole #13", phone.Tap("button: Next"));
            }
        }

        [Fact]
        public void NearTheGreenTheAutoAdvancePanelCountsDownAndItsButtonsAct()
        {
            using (var phone = new PhoneFixture())
            {
                phone.SignUp("ann@example.com");
                Play(phone);

                // A fix by hole 1's green raises the auto-advance panel, with its Cancel countdown
                // starting at 30.
                var screen = phone.Run("geo fix 40.1180 -83.1718 3");
                Assert.Contains("label: Move to next hole", screen);
                Assert.Contains("button: Cancel (30)", screen);
                // Cancel hides the panel and keeps hole 1.
                screen = phone.Tap("button: Cancel (");
                Assert.DoesNotContain("Move to next hole", screen);
                Assert.Contains("button: Hole #1\n", screen);

                phone.Tap("button: Next");
                // Near hole 2's green the panel shows again, and its Next moves on to hole 3.
                Assert.Contains("label: Move to next hole", phone.Run("geo fix 40.12050 -83.16795 3"));
                screen = phone.Tap("button: Next");
                Assert.DoesNotContain("Move to next hole", screen);
                Assert.Contains("button: Hole #3", screen);
            }
        }

        [Fact]
        public void TheDrawnHoleMapShowsTheCentrelineAndChangesWithPinchPanAndTap()
        {
            using (var phone = new PhoneFixture())
            {
                phone.SignUp("ann@example.com");
                Play(phone);
                phone.Run(Hole1);

                int canvas = phone.Number("canvas");
                // Snap returns the canvas image as bytes, so comparing the bytes detects any
                // change in the drawing.
                var fit = phone.Snap(canvas);
                using (var map = SKBitmap.Decode(fit))
                    Assert.Contains(map.Pixels, p => p == SKColors.Red);
                phone.Run($"pinch {canvas} 2");
                Assert.NotEqual(fit, phone.Snap(canvas));
                // A tap restores the fitted view exactly, so its snapshot equals the first one.
                phone.Run($"tap {canvas}");
                Assert.Equal(fit, phone.Snap(canvas));
                phone.Run($"pan {canvas} 100 0");
                Assert.NotEqual(fit, phone.Snap(canvas));
            }
        }

        [Fact]
        public void HazardButtonsStepThroughTheHolesFeaturesOnTheHomeView()
        {
            using (var phone = new PhoneFixture())
            {
                phone.SignUp("ann@example.com");
                Play(phone);
                phone.Menu("Home view");

                // One glyph button steps forward through the three features and wraps from 3/3 to
                // 1/3. The other steps back, wrapping from 1/3 to 3/3.
                Assert.Contains("label: Fairway bunker right (2/3)", phone.Tap("glyph f077"));
                Assert.Contains("label: Greenside bunker left (3/3)", phone.Tap("glyph f077"));
                Assert.Contains("label: Green (1/3)", phone.Tap("glyph f077"));
                Assert.Contains("label: Greenside bunker left (3/3)", phone.Tap("glyph f078"));
            }
        }

        [Fact]
        public void TheListViewShowsReachAndCarryToEachHazard()
        {
            using (var phone = new PhoneFixture())
            {
                phone.SignUp("ann@example.com");
                Play(phone, unit: "meters");
                phone.Menu("List view");

                var screen = phone.Run(Hole1);
                // In meters the green reads 192 to the back, 178 to the middle and 165 to the
                // front; the back row has no value after its name.
                Assert.Contains("  label: 192\n  label: Back\n  label: --\n", screen);
                Assert.Contains("  label: 178\n  label: Middle\n", screen);
                Assert.Contains("  label: 165\n  label: Front\n", screen);
                // Each hazard row shows reach before the name and carry after it: the greenside
                // bunker is 167 to reach and 195 to carry, 28 across.
                Assert.Contains("  label: 167\n  label: Greenside bunker left\n  label: 195\n", screen);
                Assert.Contains("  label: 38\n  label: Fairway bunker right\n  label: 62\n", screen);
            }
        }

        [Fact]
        public void TheEquipmentViewSetsEachClubAgainstTheMiddleWithItsStatisticsOnTheHole()
        {
            using (var phone = new PhoneFixture())
            {
                phone.SignUp("ann@example.com");
                phone.OnServer(store =>
                {
                    var user = store.FindEmail("ann@example.com");
                    // Seeds a bag of two clubs and one earlier round with a single scored hole 2
                    // on the first course, which the 7 iron's statistics below come from.
                    store.UpdateBag(user, new[] { ("e0000000-0000-4000-8000-000000000001", "10.5 degree", 200), ("e0000000-0000-4000-8000-00000000000b", "7 iron", 150) }
                        .Select(c => new SelectedEquipmentItem { EquipmentID = Guid.Parse(c.Item1), EquipmentSubType = c.Item2, Distance = c.Item3 }).ToList());
                    var round = new ScoreInformation { RoundId = Guid.NewGuid(), PersonId = user.UserId, CourseId = store.Courses[0].CourseId };
                    round.Scores.Add(new ScoreListItem { HoleNumber = 2, HoleOrder = 2, Par = 4, Score = 4, ApproachClub = 2, Green = 1, PuttDistance = 12 });
                    store.Rounds[round.RoundId] = round;
                });
                // Tap 3 opens Profile, which refreshes the cached user so the seeded bag reaches
                // the phone.
                phone.Run("tap 3");
                Play(phone, unit: "meters");
                phone.Menu("Equipment view");
                // Next moves to hole 2, the hole of the seeded score.
                phone.Tap("button: Next");

                var screen = phone.Run("geo fix 40.1190 -83.1708");
                // Each club's figure is the middle distance minus its distance: 297 − 200 = 97 for
                // the 10.5 degree and 297 − 150 = 147 for the 7 iron.
                Assert.Contains("label: 297\n", screen);
                Assert.Contains("  label: 10.5 degree Talon 460\n  label: 97\n", screen);
                Assert.Contains("  label: 7 iron Players Cavity\n  label: No. attempts: 1\n  label: Avg score: 4.00\n  label: Greens hit: 1/1\n  label: Avg 1st putt: 12.0\n  label: 147\n", screen);
            }
        }

        [Fact]
        public void MarkMeasuresTheShotAndMarkDriveWritesItIntoTheRound()
        {
            using (var phone = new PhoneFixture())
            {
                phone.SignUp("ann@example.com");
                Play(phone, unit: "meters", choice: "Play golf with scoring");
                phone.TapNear("White");
                phone.Tap("toolbar: Save");

                // The first Mark measures from this point; the Hole1 fix then shows 179 meters
                // from it.
                phone.Run("geo fix 40.11512 -83.17342");
                phone.Tap("button: Mark");
                Assert.Contains("label: Measured distance\nlabel: 179\n", phone.Run(Hole1));
                Assert.Contains("label: Total distance measured: 179 meters", phone.Tap("button: Mark"));
                // Mark drive keeps the 179, and Next carries it into the scoring page's drive
                // entry.
                phone.Tap("button: Mark drive");
                Assert.Matches(@"label: DRIVE DISTANCE\n\[\d+\] entry \(\): 179\n", phone.Tap("button: Next"));
            }
        }

        [Fact]
        public void WithoutLocationPermissionTheGpsPanelOpensTheAppSettings()
        {
            using (var phone = new PhoneFixture())
            {
                phone.SignUp("ann@example.com");
                // Permission is denied before playing, so the page shows the permission panel and
                // never starts the service.
                PhoneStandIn.LocationPermission = PermissionStatus.Denied;
                var screen = Play(phone);

                Assert.Contains("label: GPS permission", screen);
                Assert.DoesNotContain(phone.Phone.Output, l => l.StartsWith("foreground service"));
                phone.Tap("label: Go to app permissions");
                Assert.Contains("app settings opened", phone.Phone.Output);
            }
        }

        [Fact]
        public void ClosingGpsAfterConfirmStopsTheServiceAndClosesThePage()
        {
            using (var phone = new PhoneFixture())
            {
                phone.SignUp("ann@example.com");
                Play(phone);

                // Both the back command and the page's Back button ask for confirmation, and No
                // keeps the page open.
                Assert.Contains("alert: Close GPS", phone.Run("back"));
                Assert.Contains("page: GpsPage", phone.Run("answer No"));
                phone.Tap("button: Back");
                var screen = phone.Run("answer Yes");
                Assert.Contains("page: FindCoursePage", screen);
                Assert.DoesNotContain("notification", screen);
                // A later fix brings no notification back, which shows the service has stopped.
                Assert.DoesNotContain("notification", phone.Run(Hole1));
            }
        }

        [Fact]
        public void InTheBackgroundEachFixUpdatesTheNotificationWhichBringsTheGpsBack()
        {
            using (var phone = new PhoneFixture())
            {
                phone.SignUp("ann@example.com");
                Play(phone);

                // Sleep sends the app to the home screen while the round continues.
                Assert.Contains("home screen", phone.Run("sleep"));
                var screen = phone.Run("geo fix 40.118067 -83.171749");
                // The notification text gives hole, par and middle distance, 0 here because the
                // fix is at the middle point.
                Assert.Contains("notification 34532: ZaldeTra GPS: Hole 1 - Par 4 - Middle 0", screen);
                Assert.Contains("notification 34532: ZaldeTra GPS: Hole 1 - Par 4 - Middle 0", phone.Phone.Output);
                // Tapping the notification returns to the GPS page.
                Assert.Contains("page: GpsPage", phone.Tap("notification 34532"));
            }
        }
    }
}
