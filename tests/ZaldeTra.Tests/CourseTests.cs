/*
 * Drives the app's Play tab end to end through a PhoneFixture. Every test signs up a fresh user.
 * Where a test needs a particular course state, it changes the server's course store through
 * OnServer. It then issues screen commands and asserts on the screen text they return or on the
 * phone's output log. Seed and Download are shared shortcuts, and Download leaves a course in the
 * stored list that the restart, update and removal tests build on. Tab and control numbers in the
 * commands follow the map in the class comment.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using ApiServer;
using MonkeyCache.FileStore;
using SQLite;
using Xamarin.Essentials;
using Xunit;
using ZaldeTra.Models;
using static ZaldeTra.Tests.PhoneFixture;

namespace ZaldeTra.Tests
{
    // The Play tab's course jobs. Tabs: [1] Feed [2] Play [3] Profile [4] Gear [5] Settings; Play: [6] Stored [7] Search
    // [8] Location [9] search bar.
    public class CourseTests
    {
        /// <summary>
        /// Returns the first seeded course whose name matches exactly. LINQ First throws if none
        /// does, so a renamed seed fails the test at this lookup.
        /// </summary>
        static Course Seed(Store s, string name) => s.Courses.First(c => c.Information.CourseName == name);

        /// <summary>
        /// Searches for the phrase, opens the actions on the result row with that name and chooses
        /// to store it. It returns the screen shown afterwards, which carries the Stored tab count.
        /// </summary>
        static string Download(PhoneFixture p, string phrase, string name)
        {
            p.FindCourse(phrase);
            p.TapNear(name);
            return p.Run("answer Add to stored courses");
        }

        [Fact]
        public void SearchByNameListsNameLocationAndClosedFlag()
        {
            using (var p = new PhoneFixture())
            {
                p.SignUp("ann@example.com");
                // Marks the Delaware course closed on the server before searching. Exactly one of
                // the three Ohio results then carries the closed label, and the Single check below
                // keeps the label from appearing on any other row.
                p.OnServer(s => s.Courses.First(c => c.Information.City == "Delaware").Information.PermanentlyClosed = true);
                var screen = p.FindCourse("ohio");
                Assert.Equal(3, Rows(screen));
                // The regex requires the Dublin row's city line to be followed directly by the
                // next row, so an open course shows no closed label.
                Assert.Matches(@"label: Kestrel Hollow Golf Club\n\s+label: Dublin, Ohio\n\[\d+\] row:", screen);
                Assert.Matches(@"label: Larkspur Ridge Golf Course\n\s+label: Delaware, Ohio\n\s+label: Permanently closed\n", screen);
                Assert.Single(Regex.Matches(screen, "Permanently closed"));
            }
        }

        [Fact]
        public void SearchPagesOnScrollAndAnEmptyOrUnmatchedPhraseShowsNoRows()
        {
            using (var p = new PhoneFixture())
            {
                p.SignUp("ann@example.com");
                p.OnServer(s =>
                {
                    // Adds 25 courses, named Zed 01 to Zed 25 by the 00 format, in a city no
                    // seeded course uses. The Testville search therefore counts only these, and 25
                    // rows means every page was loaded.
                    for (int i = 1; i <= 25; i++)
                        s.Courses.Add(new Course { CourseId = Guid.NewGuid(), Information = new ApiServer.CourseInformation { CourseName = $"Zed {i:00}", City = "Testville", RegionName = "Ohio" } });
                });
                // An empty phrase lists nothing rather than every course.
                Assert.Equal(0, Rows(p.FindCourse("")));
                // Types into search bar 9 on the Play page left open by the search above.
                var screen = p.Run("search 9 Testville");
                Assert.Equal(25, Rows(screen));
                Assert.Equal(0, Rows(p.Run("search 9 Nowhere")));
            }
        }

        [Fact]
        public void LocationTabListsTheNearestCoursesFirstWithTheirDistance()
        {
            using (var p = new PhoneFixture())
            {
                p.SignUp("ann@example.com");
                // Sets the phone's fix before the Location tab opens, so distances are measured
                // from this point.
                p.Run("geo fix 40.10 -83.16");
                p.Run("tap 2");
                var screen = p.Run("tap 8");
                // Pairs each course name with the km label two lines below it, skipping the city
                // line between them.
                var rows = Regex.Matches(screen, @"label: (.+)\n.+\n\s+label: (.+ km)\n").Select(m => m.Groups[1].Value + " " + m.Groups[2].Value);
                // The expected order is by distance (2.1, 2.3, 23.6 km), not by name;
                // alphabetically, Larkspur would come before Millbrook.
                Assert.Equal(new[] { "Kestrel Hollow Golf Club 2.1 km", "Millbrook Nine 2.3 km", "Larkspur Ridge Golf Course 23.6 km" }, rows);
            }
        }

        [Fact]
        public void LocationWithoutAFixOrPermissionAlertsAndFallsBackToSearch()
        {
            using (var p = new PhoneFixture())
            {
                p.SignUp("ann@example.com");
                p.Run("tap 2");
                // No geo fix has been given yet, so the Location tab cannot start and raises the
                // alert.
                Assert.StartsWith("alert: Play golf\n  The GPS could not be started.", p.Run("tap 8"));
                // Dismissing the alert selects the Search radio, control 7, and the search bar
                // shows again.
                Assert.Contains("[7] radio: (o)", p.Run("answer OK"));
                Assert.Contains("[9] search", p.Phone.Screen);
                p.Run("geo fix 40.10 -83.16");
                // A fix alone is not enough: with permission denied, the same alert and fallback
                // follow.
                PhoneStandIn.LocationPermission = PermissionStatus.Denied;
                Assert.StartsWith("alert: Play golf\n  The GPS could not be started.", p.Run("tap 8"));
                Assert.Contains("[7] radio: (o)", p.Run("answer OK"));
            }
        }

        [Fact]
        public void DownloadedCourseAppearsOnTheStoredTabWithItsCount()
        {
            using (var p = new PhoneFixture())
            {
                p.SignUp("ann@example.com");
                Assert.Contains("label: Stored (1)", Download(p, "Dublin", "Kestrel Hollow Golf Club"));
                // The stored row lists the name, then the city, then a date label.
                Assert.Matches(@"\[9\] row:\n.*\n\s+label: Kestrel Hollow Golf Club\n\s+label: Dublin, Ohio\n\s+label: 15 Mar 2024", p.Run("tap 6"));
            }
        }

        [Fact]
        public void StoredCoursesAreKeptOverARestartSortedByName()
        {
            using (var p = new PhoneFixture())
            {
                p.SignUp("ann@example.com");
                // A fresh user starts with the empty-list label.
                Assert.Contains("label: No stored courses", p.Run("tap 2"));
                // Downloads in reverse name order, so the sorted listing after the restart shows
                // ordering by name rather than by download.
                Download(p, "Hilliard", "Millbrook Nine");
                Download(p, "Dublin", "Kestrel Hollow Golf Club");
                p.Run("tap 6");
                // Disposing the phone and starting it again checks that the stored list survives a
                // restart.
                p.Phone.Dispose();
                var screen = p.Start();
                Assert.Contains("label: Stored (2)", screen);
                // Kestrel must be row 9 and Millbrook row 10; the {2} group skips the city and
                // date lines of the first row.
                Assert.Matches(@"\[9\] row:\n.*\n\s+label: Kestrel Hollow Golf Club\n(.*\n){2}\[10\] row:\n.*\n\s+label: Millbrook Nine", screen);
                Assert.DoesNotContain("No stored courses", screen);
            }
        }

        [Fact]
        public void UpdateRedownloadsAndRemoveDropsTheCourseWithItsHoleImages()
        {
            using (var p = new PhoneFixture())
            {
                p.SignUp("ann@example.com");
                Download(p, "Dublin", "Kestrel Hollow Golf Club");
                // Reads the course id from the server; the hole 1 stencil and cache keys are that
                // id followed by _1.
                var id = p.OnServer(s => Seed(s, "Kestrel Hollow Golf Club").CourseId.ToString());
                // Hole 1's stencil row and cached image, as the GPS page keeps them.
                Func<bool> holeOneKept = () =>
                {
                    // Opens a new connection on each call and counts hole 1 as kept if either the
                    // SQLite row or the cache entry is still present.
                    using (var conn = new SQLiteConnection(App.DB_PATH))
                        return conn.Find<CourseStencilImageInfo>(id + "_1") != null || Barrel.Current.Exists(id + "_1");
                };
                // Plants both hole 1 records on the phone's side. The block returns a throwaway 0
                // to fit the value-returning Invoke, the same form used for the check at the end.
                p.Phone.Invoke(() =>
                {
                    using (var conn = new SQLiteConnection(App.DB_PATH))
                    {
                        // CreateTable makes the table if it is absent, so the insert works even
                        // though no GPS page has run.
                        conn.CreateTable<CourseStencilImageInfo>();
                        conn.Insert(new CourseStencilImageInfo { StencilKey = id + "_1" });
                    }
                    // The 30-day expiry keeps the entry present until the final check.
                    Barrel.Current.Add(id + "_1", new byte[] { 1 }, TimeSpan.FromDays(30));
                    return 0;
                });
                // Renames the course on the server after the download. The new name appearing on
                // the stored row then shows that Update fetched the course again.
                p.OnServer(s => Seed(s, "Kestrel Hollow Golf Club").Information.CourseName = "Kestrel Hollow GC");
                p.Run("tap 6");
                p.TapNear("Kestrel Hollow Golf Club");
                Assert.Contains("label: Kestrel Hollow GC\n", p.Run("answer Update course"));
                // The row must now be found by its new name, because the update replaced the
                // stored copy.
                p.TapNear("Kestrel Hollow GC");
                var screen = p.Run("answer Remove course");
                Assert.Contains("label: No stored courses", screen);
                Assert.Equal(0, Rows(screen));
                // Removing the course must also drop both hole 1 records planted above.
                Assert.False(p.Phone.Invoke(holeOneKept));
            }
        }

        [Fact]
        public void UpdatePromptRedownloadsTheCoursesTheServerChanged()
        {
            using (var p = new PhoneFixture())
            {
                p.SignUp("ann@example.com");
                Download(p, "Hilliard", "Millbrook Nine");
                // Moves the server's map change date for the stored course, so the app should see
                // newer data after the restart.
                p.OnServer(s => Seed(s, "Millbrook Nine").CourseMapChangeDate = new DateTime(2025, 1, 1));
                p.Phone.Dispose();
                p.Start();
                // Going to Feed and back to Play makes the Play tab appear again, which is when
                // the update popup shows.
                p.Run("tap 1");
                var screen = p.Run("tap 2");
                Assert.StartsWith("popup: UpdateCourseDataModalPage\nlabel: Updated data is available", screen);
                screen = p.Tap("button: Update");
                // After the update, the stored row shows the server's new change date.
                Assert.Contains("page: FindCoursePage", screen);
                Assert.Contains("label: 01 Jan 2025", screen);
            }
        }

        [Fact]
        public void CancelledUpdateKeepsTheCourseFlaggedAndIsNotAskedAgain()
        {
            using (var p = new PhoneFixture())
            {
                p.SignUp("ann@example.com");
                Download(p, "Hilliard", "Millbrook Nine");
                p.OnServer(s => Seed(s, "Millbrook Nine").CourseMapChangeDate = new DateTime(2025, 1, 1));
                p.Phone.Dispose();
                p.Start();
                p.Run("tap 1");
                p.Run("tap 2");
                // Cancel keeps the old date on the row and adds a glyph image beside it, marking
                // the course as still out of date.
                var screen = p.Tap("button: Cancel");
                Assert.Matches(@"label: 02 Nov 2023\n\s+image: glyph f071", screen);
                // The second visit to Play opens straight to the tabs with no popup, so a
                // cancelled prompt is not asked again.
                p.Run("tap 1");
                Assert.StartsWith("tabs:", p.Run("tap 2"));
            }
        }

        [Fact]
        public void CallCourseDialsItsNumber()
        {
            using (var p = new PhoneFixture())
            {
                p.SignUp("ann@example.com");
                p.FindCourse("Dublin");
                p.TapNear("Kestrel Hollow Golf Club");
                // Choosing Call returns to the tabs and writes a dial line with the course's
                // number to the output log.
                Assert.StartsWith("tabs:", p.Run("answer Call course"));
                Assert.Contains("dial: (614) 555-0142", p.Phone.Output);
            }
        }

        [Fact]
        public void DirectionsOpenTheMapAtTheCourse()
        {
            using (var p = new PhoneFixture())
            {
                p.SignUp("ann@example.com");
                p.FindCourse("Dublin");
                p.TapNear("Kestrel Hollow Golf Club");
                p.Run("answer Get directions");
                Assert.Contains("map: 40.11548,-83.1731 Kestrel Hollow Golf Club", p.Phone.Output);
            }
        }

        [Fact]
        public void CourseReviewIsStoredAndSetsTheCourseRating()
        {
            using (var p = new PhoneFixture())
            {
                p.SignUp("ann@example.com");
                p.FindCourse("Dublin");
                p.TapNear("Kestrel Hollow Golf Club");
                Assert.StartsWith("popup: AddCourseReviewModalPage", p.Run("answer Add course review"));
                // Stars run five to a row, from [1]–[5] to [21]–[25], so taps 3, 7, 14, 19 and 24
                // give 3, 2, 4, 4 and 4 stars, matching the tuple checked below. Control 26 is the
                // comment box.
                foreach (var star in new[] { 3, 7, 14, 19, 24 })
                    p.Run($"tap {star}");
                Assert.Contains("[21] button: ★\n[22] button: ★\n[23] button: ★\n[24] button: ★\n[25] button: ☆", p.Run("type 26 Fast greens"));
                Assert.StartsWith("tabs:", p.Tap("button: Submit"));
                var review = p.OnServer(s => s.Reviews.Single().Review);
                Assert.Equal((3, 2, 4, 4, 4, "Fast greens"), (review.Amenities, review.Price, review.Playability, review.Conditions, review.Overall, review.Comments));
                // The course rating follows the overall score of 4; the rounded mean of the five
                // scores, 3.4, would give 3.
                Assert.Equal(4, p.OnServer(s => Seed(s, "Kestrel Hollow Golf Club").Information.Rating));
            }
        }

        [Fact]
        public void BackgroundConsentIsAskedBeforePlayingAndRememberedOnceGiven()
        {
            using (var p = new PhoneFixture())
            {
                p.SignUp("ann@example.com");
                p.FindCourse("Hilliard");
                p.TapNear("Millbrook Nine");
                // The first Play golf asks for background location consent, and Cancel leaves the
                // user on the course search page.
                Assert.StartsWith("alert: Background location consent", p.Run("answer Play golf"));
                Assert.Contains("page: FindCoursePage", p.Run("answer Cancel"));
                p.TapNear("Millbrook Nine");
                p.Run("answer Play golf");
                Assert.Contains("page: GpsPage", p.Run("answer Consent"));
                // Consent has now been given, so after CloseGps the next Play golf goes straight
                // to the GPS page.
                p.CloseGps();
                p.TapNear("Millbrook Nine");
                Assert.Contains("page: GpsPage", p.Run("answer Play golf"));
            }
        }
    }
}
