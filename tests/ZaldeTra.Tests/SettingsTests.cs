/*
 * Checks that the choices on the settings page reach the rest of the app: GPS update interval, the
 * GPS page options, distance units and their locale default, background location consent, clearing
 * assisted GPS data, the version label, problem reports, the rate-the-app prompt, and what a
 * restart brings back. Elements are tapped by the fixed numbers in the class comment, so a layout
 * change renumbers these steps. SubmitRound plays and submits a round, RatingCount reads the
 * stored prompt counter on the phone thread, and RedPixels counts pure red in a snapshot of the
 * GPS canvas.
 */
using System.Globalization;
using System.Linq;
using SkiaSharp;
using Xamarin.Essentials;
using Xunit;

namespace ZaldeTra.Tests
{
    // The settings page and the jobs that remember the user's choices. Tabs: [1] Feed [2] Play [3] Profile [4] Gear
    // [5] Settings; Play: [6] Stored [7] Search [8] Location [9] search bar.
    public class SettingsTests
    {
        /// <summary>
        /// Run as phone commands that move the simulated location to a tee and to a green on the
        /// test course.
        /// </summary>
        const string Tee = "geo fix 40.11512 -83.17342", Green = "geo fix 40.11800 -83.17180";

        // Sets up a scored round on Kestrel Hollow and submits it from the GPS menu; the feed opens.
        static string SubmitRound(PhoneFixture p)
        {
            p.PlayCourse("Kestrel");
            // Element 1 on the setup page is tapped, and the confirmation that follows is
            // accepted, so the round is saved without a tee.
            p.Run("tap 1");
            p.Run("answer Continue");
            p.Menu("Submit score");
            p.Tap("toolbar: Submit");
            return p.Run("answer Continue");
        }

        /// <summary>
        /// Reads 0 when the counter was never set; -1 is what the tests expect after the user rates
        /// or asks never to be asked again.
        /// </summary>
        static int RatingCount(PhoneFixture p) => p.Phone.Invoke(() => Preferences.Get("show_rating_count", 0));

        // The pure red pixels of the GPS canvas as drawn: the hole overlay's centreline, green circle and tee box.
        static int RedPixels(PhoneFixture p)
        {
            // Snap returns the canvas as encoded image bytes; only pixels exactly equal to red are
            // counted, so blended edge pixels are left out.
            using (var bitmap = SKBitmap.Decode(p.Snap(p.Number("canvas"))))
            {
                return bitmap.Pixels.Count(c => c == SKColors.Red);
            }
        }

        [Fact]
        public void GpsSensitivityIsTheIntervalOfTheNextGpsStart()
        {
            using (var p = new PhoneFixture())
            {
                p.SignUp("ann@example.com");
                p.Settings();
                // Picker 1 holds the GPS sensitivity, and the screen after picking already shows
                // the new choice.
                Assert.Contains("[1] picker (): Very frequent", p.Run("pick 1 Very frequent"));
                p.Run("back");
                Assert.Contains("page: GpsPage", p.PlayCourse("Kestrel", "Play golf"));
                // The choice only takes effect at the next GPS start, which the log records as
                // 1000 ms updates.
                Assert.Contains("gps updates: every 1000 ms", p.Phone.Output);
            }
        }

        [Fact]
        public void GpsPageFollowsTheAutoAdvanceOverlayAndKeepScreenToggles()
        {
            using (var p = new PhoneFixture())
            {
                p.SignUp("ann@example.com");
                p.PlayCourse("Kestrel", "Play golf");
                // By default, reaching the green offers the move to the next hole, and the overlay
                // draws in red.
                Assert.Contains("label: Move to next hole", p.Run(Green));
                Assert.NotEqual(0, RedPixels(p));
                p.CloseGps();
                // Keep-screen-on is off by default, so the log has no such line yet.
                Assert.DoesNotContain("keep screen on: True", p.Phone.Output);

                p.Settings();
                p.Run("toggle 2");
                p.Run("toggle 3");
                // Switches 2, 3 and 4 change the GPS options; after the last toggle, switch 2
                // reads off.
                Assert.Contains("[2] switch: off\n", p.Run("toggle 4"));
                p.Run("back");
                p.PlayCourse("Kestrel", "Play golf");
                Assert.DoesNotContain("Move to next hole", p.Run(Green));
                // With the overlay off, the canvas has no pure red pixels at all.
                Assert.Equal(0, RedPixels(p));
                Assert.Contains("keep screen on: True", p.Phone.Output);
            }
        }

        [Fact]
        public void UnitOfMeasurementSetsCourseAndGpsDistances()
        {
            using (var p = new PhoneFixture())
            {
                p.SignUp("ann@example.com");
                // The phone is placed at the tee first, so the Location view has a position to
                // measure from.
                p.Run(Tee);
                p.Run("tap 2");
                Assert.Contains("label: 4.4 km", p.Run("tap 8"));
                Assert.Contains("picker (): meters", p.Settings());
                p.Run($"pick {p.Number("picker (): meters")} yards");
                p.Run("back");
                p.Run("tap 6");
                // The same distance in the other unit: 4.4 km / 1.609 = 2.73, shown as 2.7 miles.
                Assert.Contains("label: 2.7 miles", p.Run("tap 8"));
                p.PlayCourse("Kestrel", "Play golf");
                // On the GPS page the hole header now gives its distance in yards.
                Assert.Contains("Hole 1 - Par 4 - Middle 391", p.Run(Tee));
            }
        }

        [Fact]
        public void UnitOfMeasurementIsFirstSetFromTheLocale()
        {
            var culture = CultureInfo.DefaultThreadCurrentUICulture;
            // The UI culture is set before the fixture starts, so the app reads en-GB when it
            // first picks a unit. The finally block restores the old culture so that other tests
            // are unaffected.
            CultureInfo.DefaultThreadCurrentUICulture = new CultureInfo("en-GB");
            try
            {
                using (var p = new PhoneFixture())
                {
                    p.SignUp("ann@example.com");
                    Assert.Contains("picker (): yards", p.Settings());
                }
            }
            finally
            {
                CultureInfo.DefaultThreadCurrentUICulture = culture;
            }
        }

        [Fact]
        public void BackgroundConsentIsAskedUntilGivenAndTheToggleGivesIt()
        {
            using (var p = new PhoneFixture())
            {
                p.SignUp("ann@example.com");
                p.FindCourse("Kestrel");
                // Element 10 is a course in the search results; choosing Play golf on it asks for
                // background consent first.
                p.Run("tap 10");
                Assert.StartsWith("alert: Background location consent", p.Run("answer Play golf"));
                // Cancelling the consent leaves the user on the course page, and the consent
                // switch stays off.
                Assert.Contains("page: FindCoursePage", p.Run("answer Cancel"));
                Assert.Contains("[6] switch: off", p.Settings());
                Assert.Contains("[6] switch: on", p.Run("toggle 6"));
                p.Run("back");
                p.Run("tap 10");
                // Once the switch has given consent, Play golf opens the GPS with no alert.
                Assert.Contains("page: GpsPage", p.Run("answer Play golf"));
            }
        }

        [Fact]
        public void ClearAgpsSendsTheLocationManagerItsCommandsOnlyWhenConfirmed()
        {
            using (var p = new PhoneFixture())
            {
                p.SignUp("ann@example.com");
                p.Settings();
                Assert.Contains("Clear the assisted GPS data now?", p.Run("tap 7"));
                p.Run("answer Cancel");
                // Cancelling must send the location manager no command at all.
                Assert.DoesNotContain(p.Phone.Output, l => l.StartsWith("gps command"));
                p.Run("tap 7");
                Assert.Contains("page: SettingsPage", p.Run("answer OK"));
                // After OK, the three commands must arrive in exactly this order.
                Assert.Equal(new[] { "gps command: delete_aiding_data", "gps command: force_xtra_injection", "gps command: force_time_injection" },
                    p.Phone.Output.Where(l => l.StartsWith("gps command")));
            }
        }

        [Fact]
        public void SettingsShowTheVersionFromThePackageInfo()
        {
            using (var p = new PhoneFixture())
            {
                p.SignUp("ann@example.com");
                // The appended newline lets the check match even when the version label is the
                // last line of the screen.
                Assert.Contains("label: Application version\nlabel: 1.0\n", p.Settings() + "\n");
            }
        }

        [Fact]
        public void ReportAProblemFromTheStoredCourseAndFromTheGpsMenuIsStored()
        {
            using (var p = new PhoneFixture())
            {
                p.SignUp("ann@example.com");
                p.PlayCourse("Kestrel", "Add to stored courses");
                p.Run("tap 6");
                p.Run("tap 9");
                // The stored course's options offer the report as a popup with a free text editor.
                Assert.StartsWith("popup: ReportProblemModalPage", p.Run("answer Report a problem"));
                p.Type("editor", "Green on 3 moved");
                Assert.Contains("page: FindCoursePage", p.Tap("button: Submit"));

                p.PlayCourse("Kestrel");
                p.Run("tap 1");
                p.Run("answer Continue");
                p.Menu("Report a problem");
                p.Type("editor", "Bunker missing");
                // A report sent from the GPS menu returns to the GPS page instead of the course
                // list.
                Assert.Contains("page: GpsPage", p.Tap("button: Submit"));

                var reports = p.OnServer(s => s.Reports.Select(r => r.Report.CourseName + ": " + r.Report.Message).ToList());
                // The server keeps the reports in the order they were sent, each with its course
                // name.
                Assert.Equal(new[] { "Kestrel Hollow Golf Club: Green on 3 moved", "Kestrel Hollow Golf Club: Bunker missing" }, reports);
            }
        }

        [Fact]
        public void EveryThirdSubmittedRoundAsksForARatingAndRatingOpensTheStore()
        {
            using (var p = new PhoneFixture())
            {
                p.SignUp("ann@example.com");
                SubmitRound(p);
                // The counter goes up with each submitted round, and only the third opens the
                // prompt.
                Assert.DoesNotContain("popup: RateAppModalPage", SubmitRound(p));
                Assert.StartsWith("popup: RateAppModalPage", SubmitRound(p));
                // Rating closes the prompt, leaves the user on the feed and opens the app's store
                // page in the browser.
                Assert.Contains("page: NewsFeedPage", p.Tap("button: Rate ZaldeTra"));
                Assert.Contains("browser: https://play.google.com/store/apps/details?id=com.example.app", p.Phone.Output);
                Assert.Equal(-1, RatingCount(p));
            }
        }

        [Fact]
        public void NotNowAsksAgainAfterThreeRoundsAndNeverStopsAsking()
        {
            using (var p = new PhoneFixture())
            {
                p.SignUp("ann@example.com");
                // Setting the counter to 2 makes the next submitted round the one that prompts.
                p.Phone.Invoke(() => { Preferences.Set("show_rating_count", 2); return 0; });
                SubmitRound(p);
                p.Tap("button: Not now");
                // Not now resets the counter to 0, so the prompt comes back after three more
                // rounds.
                Assert.Equal(0, RatingCount(p));
                p.Phone.Invoke(() => { Preferences.Set("show_rating_count", 2); return 0; });
                SubmitRound(p);
                p.Tap("button: Never ask again");
                Assert.Equal(-1, RatingCount(p));
                // At -1 the counter is no longer counted up, so a later round opens the feed with
                // no prompt.
                Assert.Contains("page: NewsFeedPage", SubmitRound(p));
                Assert.DoesNotContain("popup: RateAppModalPage", p.Phone.Screen);
                Assert.Equal(-1, RatingCount(p));
            }
        }

        [Fact]
        public void ARestartReturnsToTheRememberedTabsViewsHoleAndChoices()
        {
            using (var p = new PhoneFixture())
            {
                p.SignUp("ann@example.com");
                p.Run("tap 3");
                p.Run("tap 12");
                // Choices made in a Profile view, on other Play views, on setup and in the GPS
                // list view are all expected to come back after the restart below.
                p.Run("pick 4 Last year");
                p.Run("tap 1");
                p.Run("back");
                p.Run("tap 1");
                p.Run("toggle 7");
                p.PlayCourse("Kestrel");
                p.Run("toggle 7");
                p.Run("toggle 13");
                p.Run("tap 1");
                p.Run("answer Continue");
                p.Menu("List view");
                p.Tap("button: Next");

                // Disposing the phone and starting again keeps the app data, like a device
                // restart.
                p.Phone.Dispose();
                var screen = p.Start();
                // The starred tab is Play, the tab that was open before the restart.
                Assert.Contains("[2] Play*", screen);
                screen = p.Tap("button: Resume");
                // The resumed round opens on hole 2, where Next had moved it before the restart.
                Assert.Contains("button: Hole #2", screen);
                Assert.Contains("label: Middle", screen);
                p.CloseGps();
                Assert.Contains("[7] radio: (o)", p.Run("tap 1"));
                screen = p.PlayCourse("Kestrel");
                // The setup page restores its last radio choices: the front nine and match play.
                Assert.Contains("[7] radio: (o)\n  label: Front 9", screen);
                Assert.Contains("[13] radio: (o)\n  label: Match play", screen);
                p.Run("back");
                p.Run("tap 3");
                // The Profile view again shows the picker with the period chosen before the
                // restart.
                Assert.Contains("[4] picker (): Last year", p.Run("tap 12"));
            }
        }
    }
}
