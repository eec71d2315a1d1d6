/*
 * Tests the Gear tab: the bag's current and retired lists, the find-gear search, adding subtypes
 * of a found item, editing a club, and the statistics tabs unlocked by licence level. Each test
 * registers the user through Api before signing the phone in, and three also seed the bag that
 * way. The tests then drive the screens and read back the server's bag through OnServer. The
 * edited-club test follows a club distance from the Gear tab into a round on the GPS page.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace ZaldeTra.Tests
{
    public class GearTests
    {
        // The names of the find gear results.
        static string[] Names(string screen) => Regex.Matches(screen, @"\] row:\n  image: .*\n  label: (.*)\n").Select(m => m.Groups[1].Value).ToArray();

        [Fact]
        public void BagShowsCurrentAndRetiredClubs()
        {
            using (var phone = new PhoneFixture())
            {
                var ann = Api.Register("ann@example.com");
                // The third value is the distance label shown on the row. The last value marks a
                // club retired, so 3 wood appears only on the retired list.
                Api.Bag(ann.Token, ("001", "9 degree", 240, false), ("005", "3 wood", 215, true));
                phone.SignIn("ann@example.com");

                var screen = phone.Press("Gear");
                Assert.Contains("label: 9 degree Talon 460\n  label: Arrowhead Golf\n  label: 240", screen);
                Assert.DoesNotContain("Talon Fairway", screen);
                // Selecting the other radio switches to retired clubs, and the current club
                // disappears.
                screen = phone.Tap("radio: ( )");
                Assert.Contains("label: 3 wood Talon Fairway\n  label: Arrowhead Golf\n  label: 215", screen);
                Assert.DoesNotContain("Talon 460", screen);
            }
        }

        [Fact]
        public void FindGearFiltersByTypeManufacturerAndNameAndAlertsWhenNothingMatches()
        {
            using (var phone = new PhoneFixture())
            {
                Api.Register("ann@example.com");
                phone.SignIn("ann@example.com");
                phone.Press("Gear");
                phone.Tap("toolbar: Find gear");
                // [1] search / search again, [2] name, [3] type, [4] manufacturer
                phone.Run("pick 3 Driver");
                phone.Run("pick 4 Crestline");
                var screen = phone.Run("tap 1");
                Assert.Equal(new[] { "Tour Edge X" }, Names(screen));
                // Tapping control 1 again returns to the search form before the name is typed.
                phone.Run("tap 1");
                phone.Run("type 2 blade");
                screen = phone.Run("tap 1");
                // Both names spell blade with a capital B, so the name filter ignores case.
                // Sorting removes any dependence on result order.
                Assert.Equal(new[] { "Blade Forged", "Classic Blade" }, Names(screen).OrderBy(n => n));
                phone.Run("tap 1");
                phone.Run("type 2 zzz");
                screen = phone.Run("tap 1");
                Assert.StartsWith("alert: Find gear\n  No results were found.", screen);
            }
        }

        [Fact]
        public void AddedGearIsInTheBagOnTheServerAndInTheCache()
        {
            using (var phone = new PhoneFixture())
            {
                Api.Register("ann@example.com");
                phone.SignIn("ann@example.com");
                phone.Press("Gear");
                phone.Tap("toolbar: Find gear");
                phone.Run("type 2 talon 460");
                phone.Run("tap 1");
                // Opens the add page for the found item.
                phone.TapNear("label: Talon 460");
                // Saving with no subtype ticked does nothing.
                Assert.Contains("page: AddGearPage", phone.Tap("toolbar: Save"));
                // [5] 9 degree, [11] 10.5 degree
                phone.Run("toggle 5");
                phone.Run("toggle 11");
                // With two subtypes ticked, saving adds one bag item per subtype.
                phone.Tap("toolbar: Save");
                // Going back to the bag shows both new clubs.
                var screen = phone.Run("back");

                Assert.Contains("label: 9 degree Talon 460", screen);
                Assert.Contains("label: 10.5 degree Talon 460", screen);
                var bag = phone.OnServer(s => s.FindEmail("ann@example.com").Bag.ToList());
                // The server bag holds the two subtypes in the order they appear on the add page.
                Assert.Equal(new[] { "9 degree", "10.5 degree" }, bag.Select(b => b.EquipmentSubType));
                Assert.All(bag, b => Assert.Equal("Talon 460", b.EquipmentName));
            }
        }

        [Fact]
        public void EditedClubIsSavedAndItsDistanceReachesTheGpsEquipmentView()
        {
            using (var phone = new PhoneFixture())
            {
                var ann = Api.Register("ann@example.com");
                Api.Bag(ann.Token, ("001", "9 degree", 0, false), ("005", "3 wood", 215, false));
                phone.SignIn("ann@example.com");
                phone.Press("Gear");
                phone.TapNear("label: 9 degree");
                // [1] save, [2] description, [3] distance, [4] retired
                phone.Run("type 2 Gamer 9");
                phone.Run("type 3 245");
                // Saving the first club writes the new description over its subtype and sets its
                // distance to 245.
                phone.Run("tap 1");
                phone.TapNear("label: 3 wood");
                // Ticking Retired on the second club takes it off the current list once saved.
                phone.Run("toggle 4");
                var screen = phone.Run("tap 1");

                Assert.Contains("label: Gamer 9 Talon 460\n  label: Arrowhead Golf\n  label: 245", screen);
                Assert.DoesNotContain("3 wood", screen);
                var bag = phone.OnServer(s => s.FindEmail("ann@example.com").Bag.Select(b => (b.EquipmentSubType, b.Distance, b.Deleted)).ToList());
                // The retired club stays in the server bag with Deleted set instead of being
                // removed.
                Assert.Equal(new[] { ("Gamer 9", 245, false), ("3 wood", 215, true) }, bag);

                phone.FindCourse("Kestrel");
                phone.TapNear("label: Kestrel Hollow Golf Club");
                phone.Run("answer Play golf");
                phone.Run("answer Consent");
                // Three View taps reach the view that lists each club against the middle distance.
                for (var i = 0; i < 3; i++)
                {
                    phone.Tap("button: View");
                }
                screen = phone.Run("geo fix 40.11512 -83.17342");

                // From the first tee the middle of the green is 357 yards: 112 left after the 245 club; the retired club is not listed.
                Assert.Contains("label: 357\n", screen);
                Assert.Contains("label: Gamer 9 Talon 460\n  label: 112\n", screen);
                Assert.DoesNotContain("3 wood", screen);
            }
        }

        [Fact]
        public void ClubStatisticsShowOnlyAboveLicenceLevelZero()
        {
            using (var phone = new PhoneFixture())
            {
                var ann = Api.Register("ann@example.com");
                Api.Bag(ann.Token, ("001", "9 degree", 245, false), ("00f", "56 degree", 90, false));
                // The last Hole argument is 2 on every third hole, so six of the 18 holes (3, 6,
                // 9, 12, 15, 18) go to the wedge's Approach tab. h % 2 marks the odd ones, 3, 9
                // and 15: three of six, the 50.0% GIR checked below.
                Api.Round(ann.Token, 5, h => Api.Hole(h, h % 2, 1, h % 3 == 0 ? 2 : 0));
                phone.SignIn("ann@example.com");
                phone.Press("Gear");
                // Level 0: the edit view only, no tabs.
                var screen = phone.TapNear("label: 9 degree");
                Assert.DoesNotContain("radio:", screen);
                Assert.Contains("label: Retired", screen);
                phone.Run("back");

                // Licence level 1 unlocks the statistics tabs on each club.
                phone.Store.SetLicenseLevel("ann@example.com", 1);
                // The profile tab refreshes the cached user, licence level included.
                phone.Press("Profile");
                phone.Press("Gear");
                screen = phone.TapNear("label: 9 degree");
                // The driver's Driving tab counts all 18 holes.
                Assert.Contains("[2] radio: (o)\n  label: Driving (18)", screen);
                Assert.Contains("label: 50.0%\nlabel: 50.0%\nlabel: 0.0%\nlabel: Left", screen);
                Assert.Contains("chart DonutChart: Eagles and birdies 0.0%, Pars 50.0%, Bogeys 50.0%", screen);
                phone.Run("back");
                // The wedge played into holes 3, 6, ... 18: greens hit on the odd ones, 2 putts from 12.
                screen = phone.TapNear("label: 56 degree");
                Assert.Contains("[2] radio: (o)\n  label: Approach (6)", screen);
                // The wedge's Approach tab shows 12.0 as the average putt distance on greens hit,
                // and 2.0 below it.
                Assert.Contains("label: 50.0%\nlabel: GIR %\nlabel: 12.0\nlabel: Avg Putt Distance/GIR\nlabel: 2.0", screen);
            }
        }
    }
}
