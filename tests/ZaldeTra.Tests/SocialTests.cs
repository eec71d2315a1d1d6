/*
 * Checks the social side of the app: the news feed, round details and photos, likes, comments,
 * follows and private profiles, managing followers, and finding friends by suggestion, name or
 * phone contacts. Other golfers are Golfer objects that register and post straight to the web API
 * with their own token. The signed-in user acts through the PhoneFixture, and Change edits a user
 * record in the server store. Most tests arrange the server data before signing in, so the first
 * screen already reflects it.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using ApiServer;
using SkiaSharp;
using Xamarin.Essentials;
using Xunit;
using static ZaldeTra.Tests.PhoneFixture;

namespace ZaldeTra.Tests
{
    public class SocialTests
    {
        // Another golfer, using the web API from their own phone.
        sealed class Golfer
        {
            public readonly Guid Id;
            public readonly string Email;
            readonly string token;

            public Golfer(string firstName, string lastName)
            {
                // The address is built from the lowercased first name, so two golfers in one test
                // need different first names.
                Email = firstName.ToLowerInvariant() + "@example.com";
                (token, Id) = Api.Register(Email, firstName, lastName);
            }

            /// <summary>
            /// Every call posts to the API with this golfer's token and returns the JSON the server
            /// answers with.
            /// </summary>
            JsonElement Send(string path, object body) => Api.Post(path, body, token);

            // A 9-hole round, par 4 everywhere: pars and bogeys in turn (40), one and two putts in turn, 5 fairways hit, 3 left, 1 right.
            public Guid Round(DateTime date) => Guid.Parse(Send("score", new
            {
                scoreInformation = new
                {
                    courseId = Api.Kestrel, courseName = "Kestrel Hollow Golf Club", courseCity = "Dublin", courseRegion = "Ohio",
                    roundDate = date, holeTypeCode = "F9", playTypeCode = "ST", courseRating = 35.5, slope = 125, handicapEligible = true,
                    scores = Enumerable.Range(0, 9).Select(i => new
                    {
                        holeNumber = i + 1, holeOrder = i + 1, par = 4, handicap = i + 1, score = 4 + i % 2, putts = 1 + i % 2, fairway = i < 5 ? 1 : i < 8 ? 2 : 3, green = i % 2
                    })
                }
            }).GetString());

            public void Follow(Golfer other) => Send("togglefollow", new { followId = other.Id, unfollow = false });
            public void Approve(Golfer follower) => Send("followerapprove", new { followerId = follower.Id });
            public void Like(Guid round) => Send("togglelike", new { roundId = round });
            /// <summary>
            /// The image is sent as multipart form data under the field name Photograph.
            /// </summary>
            public void Photo(Guid round, byte[] image) => Send("photograph?RoundId=" + round, new MultipartFormDataContent { { new ByteArrayContent(image), "Photograph", "Photograph" } });
        }

        static void Change(PhoneFixture phone, Golfer golfer, Action<User> change) => phone.OnServer(s => change(s.Users[golfer.Id]));

        // Profile tab → Find friends, then the tab named (Suggestions, Search, Contacts).
        static string FindFriends(PhoneFixture phone, string tab)
        {
            phone.Press("Profile");
            phone.Tap("toolbar: Find friends");
            return phone.Run($"toggle {phone.Near("label: " + tab)}");
        }

        static SKColor Pixel(PhoneFixture phone, int canvas, int x, int y)
        {
            // Decodes a snapshot of the canvas and reads a single pixel at canvas coordinates.
            using (var bitmap = SKBitmap.Decode(phone.Snap(canvas)))
                return bitmap.GetPixel(x, y);
        }

        [Fact]
        public void NewsFeedListsFollowedRoundsNewestFirstLoadsMoreOnScrollAndRefreshes()
        {
            using (var phone = new PhoneFixture())
            {
                Golfer ann = new Golfer("Ann", "Lee"), bob = new Golfer("Bob", "Ray");
                for (int day = 1; day <= 11; day++)
                    bob.Round(new DateTime(2025, 5, day));
                ann.Follow(bob);

                var screen = phone.SignIn(ann.Email);
                // Rows counts the list rows on the screen: one card for each of the eleven rounds
                // of the followed golfer.
                Assert.Equal(11, Rows(screen));
                Assert.True(screen.IndexOf("11 May 2025") < screen.IndexOf("01 May 2025"));
                Assert.Contains("label: Kestrel Hollow Golf Club\n    label: Dublin, Ohio\n    label: 40\n", screen);

                // Switching to the other feed option shows the empty message, and the next toggle
                // switches back to the followed rounds.
                Assert.Contains("label: You have no rounds in your feed yet.", phone.Run($"toggle {phone.Number("radio: ( )")}"));
                phone.Run($"toggle {phone.Number("radio: ( )")}");
                bob.Round(new DateTime(2025, 6, 1));
                // A downward pan of 300 on the list pulls to refresh, which picks up the round
                // posted after sign-in.
                screen = phone.Run($"pan {phone.Number("list (pull to refresh)")} 0 300");
                Assert.Equal(12, Rows(screen));
                Assert.True(screen.IndexOf("01 Jun 2025") < screen.IndexOf("11 May 2025"));
                Assert.DoesNotContain("No news", screen);

                // A scroll load that fails (the server cannot answer for an account it lost) ends the loading; the feed stays as it was.
                var cid = new Golfer("Cid", "Moe");
                cid.Round(new DateTime(2025, 4, 1));
                ann.Follow(cid);
                phone.OnServer(s => s.Users.Remove(cid.Id));
                screen = phone.Run($"pan {phone.Number("list (pull to refresh)")} 0 300");
                // After the failed load the list is expected to hold 10 rows, and the app stays on
                // the tabs with no crash in the log.
                Assert.Equal(10, Rows(screen));
                Assert.StartsWith("tabs:", screen);
                Assert.DoesNotContain(phone.Phone.Output, l => l.StartsWith("crash"));
            }
        }

        [Fact]
        public void TappingAFeedCardShowsTheRoundAgainstCareerStatistics()
        {
            using (var phone = new PhoneFixture())
            {
                var bob = new Golfer("Bob", "Ray");
                bob.Round(new DateTime(2025, 5, 1));
                phone.SignIn(bob.Email);

                var screen = phone.TapNear("label: Kestrel Hollow Golf Club");
                Assert.Contains("page: ViewScorePage", screen);
                Assert.Contains("label: Round\nlabel: Career\nlabel: Score\nlabel: 40\nlabel: 80.0\n", screen);
                // Five 4s on par 4s are 5/9 = 55.6% pars, and four 5s are 4/9 = 44.4% bogeys.
                Assert.Contains("chart DonutChart: Eagles and birdies 0.0%, Pars 55.6%, Bogeys 44.4%, Double bogeys 0.0%, Others 0.0%", screen);
                // Five one-putt holes give 55.6% and four two-putt holes 44.4%.
                Assert.Contains("chart DonutChart: Less than 2 putts 55.6%, 2 putts 44.4%, 2+ putts 0.0%", screen);
                // Fairway code 2 on three holes gives 33.3% Left, code 1 on five gives 55.6% Hit,
                // and code 3 on one gives 11.1% Right.
                Assert.Contains("label: 33.3%\nlabel: 55.6%\nlabel: 11.1%\nlabel: Left\nlabel: Hit\nlabel: Right\n", screen);
                // The like and comment buttons, each at 0, are matched by glyph code with any
                // element number between them.
                Assert.Matches(@"button: 0 \(image glyph f164\)\n\[\d+\] button: 0 \(image glyph f075\)", screen);
            }
        }

        [Fact]
        public void RoundPhotoOpensFullScreenAndFollowsPinchAndPan()
        {
            using (var phone = new PhoneFixture())
            {
                var bob = new Golfer("Bob", "Ray");
                var round = bob.Round(new DateTime(2025, 5, 1));
                using (var photo = new SKBitmap(40, 20))
                {
                    // A 40x20 picture, red on its left half and blue on its right, so its
                    // placement can be read from single pixels.
                    photo.Erase(SKColors.Red, new SKRectI(0, 0, 20, 20));
                    photo.Erase(SKColors.Blue, new SKRectI(20, 0, 40, 20));
                    bob.Photo(round, photo.Encode(SKEncodedImageFormat.Png, 100).ToArray());
                }
                phone.SignIn(bob.Email);
                phone.TapNear("label: Kestrel Hollow Golf Club");

                Assert.Contains("popup: ViewImageModalPage", phone.Tap("/photos/Medium/"));
                // The canvas is found by its size and gesture description.
                var canvas = phone.Number("canvas 360x726 (pan, pinch, tap)");
                // Fitted to the width: 360x180 in the middle (y 273-453), red on the left.
                Assert.Equal(SKColors.Red, Pixel(phone, canvas, 90, 300));
                Assert.Equal(SKColors.Blue, Pixel(phone, canvas, 270, 300));
                // Above the fitted picture the canvas is transparent.
                Assert.Equal(0, Pixel(phone, canvas, 90, 200).Alpha);
                phone.Run($"pinch {canvas} 2");
                // Zoomed 2x about the centre, the picture spans x -180 to 540 and y 183 to 543, so
                // (90, 200) falls in the red half and (250, 560) is below the picture.
                Assert.Equal(SKColors.Red, Pixel(phone, canvas, 90, 200));
                Assert.Equal(0, Pixel(phone, canvas, 250, 560).Alpha);
                phone.Run($"pan {canvas} 100 50");
                // Panning by (100, 50) moves the span to x -80 to 640 and y 233 to 593. (250, 560)
                // then maps to picture x 330 / 18 = 18.3, inside the red half.
                Assert.Equal(SKColors.Red, Pixel(phone, canvas, 250, 560));
            }
        }

        [Fact]
        public void LikingARoundShowsTheServersCountOnTheFeedAndTheScorePage()
        {
            using (var phone = new PhoneFixture())
            {
                Golfer ann = new Golfer("Ann", "Lee"), bob = new Golfer("Bob", "Ray"), cid = new Golfer("Cid", "Moe");
                var round = bob.Round(new DateTime(2025, 5, 1));
                ann.Follow(bob);
                phone.SignIn(ann.Email);
                // A third golfer likes the round after the feed has loaded, so the card still
                // shows 0.
                cid.Like(round);

                // Tapping the like shows the server's new count of 2, which includes the like from
                // another golfer that the card had not shown.
                Assert.Contains("button: 2 (image glyph f164)", phone.Tap("button: 0 (image glyph f164)"));
                Assert.True(phone.OnServer(s => s.Likes.Any(l => l.RoundID == round && l.SubmitID == ann.Id)));
                phone.TapNear("label: Kestrel Hollow Golf Club");
                // Tapping again on the score page removes the like, and the count falls to the
                // server's 1.
                Assert.Contains("button: 1 (image glyph f164)", phone.Tap("button: 2 (image glyph f164)"));
                Assert.False(phone.OnServer(s => s.Likes.Any(l => l.SubmitID == ann.Id)));
            }
        }

        [Fact]
        public void TheLikeButtonOnYourOwnRoundListsWhoLikedIt()
        {
            using (var phone = new PhoneFixture())
            {
                Golfer ann = new Golfer("Ann", "Lee"), bob = new Golfer("Bob", "Ray");
                ann.Like(bob.Round(new DateTime(2025, 5, 1)));
                phone.SignIn(bob.Email);

                // On one's own round the like button opens the list of who liked it and adds no
                // like.
                var screen = phone.Tap("button: 1 (image glyph f164)");
                Assert.Contains("page: LikesPage", screen);
                Assert.Contains("label: Ann Lee", screen);
                Assert.Equal(1, phone.OnServer(s => s.Likes.Count));
            }
        }

        [Fact]
        public void ANewCommentIsListedAndTheScorePageCountFollows()
        {
            using (var phone = new PhoneFixture())
            {
                Golfer ann = new Golfer("Ann", "Lee"), bob = new Golfer("Bob", "Ray");
                bob.Round(new DateTime(2025, 5, 1));
                ann.Follow(bob);
                phone.SignIn(ann.Email);
                phone.TapNear("label: Kestrel Hollow Golf Club");
                phone.Tap("button: 0 (image glyph f075)");
                phone.Tap("toolbar: Comments");
                phone.Type("editor (Enter comment)", "Nice round");

                // A new comment is listed with the commenter's name and today's date in dd MMM
                // yyyy.
                Assert.Contains("label: Ann Lee\n  label: " + DateTime.Today.ToString("dd MMM yyyy") + "\n  label: Nice round", phone.Tap("button: Submit"));
                // Going back, the score page's comment button shows the new count of 1.
                Assert.Contains("button: 1 (image glyph f075)", phone.Run("back"));
            }
        }

        [Fact]
        public void APrivateProfileStaysHiddenUntilTheFollowIsApproved()
        {
            using (var phone = new PhoneFixture())
            {
                Golfer ann = new Golfer("Ann", "Lee"), cid = new Golfer("Cid", "Moe");
                cid.Round(new DateTime(2025, 5, 1));
                // Change edits the server's user record directly, here making the account private.
                Change(phone, cid, u => u.Private = true);
                phone.SignIn(ann.Email);
                FindFriends(phone, "Search");
                phone.Run($"search {phone.Number("search (Search by name)")} Cid");

                var screen = phone.TapNear("label: Cid Moe");
                Assert.Contains("label: This account is private", screen);
                Assert.DoesNotContain("chart", screen);
                screen = phone.Tap("button: Follow");
                // Following a private account stays pending, and the profile stays hidden.
                Assert.Contains("button: Pending", screen);
                Assert.Contains("label: This account is private", screen);

                // The owner approves over the API; reopening the profile then shows the follow as
                // active and the charts visible.
                cid.Approve(ann);
                phone.Run("back");
                screen = phone.TapNear("label: Cid Moe");
                Assert.Contains("button: Unfollow", screen);
                Assert.Contains("chart DonutChart: Eagles and birdies 0.0%, Pars 55.6%", screen);
                Assert.DoesNotContain("This account is private", screen);

                // Unfollowing hides the private profile again.
                phone.Tap("button: Unfollow");
                // The unfollow asks for confirmation; after Yes the profile is hidden again.
                screen = phone.Run("answer Yes");
                Assert.Contains("label: This account is private", screen);
                Assert.DoesNotContain("chart", screen);
            }
        }

        [Fact]
        public void FollowFromFindFriendsAndUnfollowFromTheFollowingList()
        {
            using (var phone = new PhoneFixture())
            {
                Golfer ann = new Golfer("Ann", "Lee"), bob = new Golfer("Bob", "Ray");
                phone.SignIn(ann.Email);
                FindFriends(phone, "Search");
                phone.Run($"search {phone.Number("search (Search by name)")} Bob");

                // Followed users drop out of the search results.
                Assert.DoesNotContain("Bob Ray", phone.Tap("button: Follow"));
                // A public account is followed at once, with no pending step.
                Assert.True(phone.OnServer(s => s.FindFollow(ann.Id, bob.Id) is { Pending: false }));
                phone.Run("back");
                var screen = phone.TapNear("label: Following");
                Assert.Contains("label: Following (1)", screen);
                Assert.Contains("alert: Unfollow", phone.Tap("button: Unfollow"));
                screen = phone.Run("answer Yes");
                Assert.Contains("label: Following (0)", screen);
                Assert.DoesNotContain("Bob Ray", screen);
                // The unfollow removes the server's follow record, so FindFollow returns null.
                Assert.Null(phone.OnServer(s => s.FindFollow(ann.Id, bob.Id)));
            }
        }

        [Fact]
        public void FollowersListShowsPendingFollowersFirst()
        {
            using (var phone = new PhoneFixture())
            {
                Golfer ann = new Golfer("Ann", "Lee"), bob = new Golfer("Bob", "Ray"), cid = new Golfer("Cid", "Moe");
                // The account is private, so one follower is approved and the other stays pending;
                // the account also follows the approved follower back.
                Change(phone, ann, u => u.Private = true);
                bob.Follow(ann);
                ann.Approve(bob);
                cid.Follow(ann);
                ann.Follow(bob);
                phone.SignIn(ann.Email);
                phone.Press("Profile");

                var screen = phone.TapNear("label: Followers");
                Assert.Contains("page: ManageFollowersPage", screen);
                // The pending follower counts toward the two followers.
                Assert.Contains("label: Followers (2)", screen);
                Assert.Contains("label: Following (1)", screen);
                // The pending follower, with an Approve button, is listed before the approved one,
                // who has an Options button.
                Assert.Matches(@"label: Cid Moe\n\s*\[\d+\] button: Approve\n\[\d+\] row:\n.*\n\s*label: Bob Ray\n\s*\[\d+\] button: Options", screen);
                Assert.Contains("label: Bob Ray\n  [" , phone.Run($"toggle {phone.Near("label: Following (1)")}"));
            }
        }

        [Fact]
        public void ApprovingAPendingFollowerMakesThemAFollower()
        {
            using (var phone = new PhoneFixture())
            {
                Golfer ann = new Golfer("Ann", "Lee"), bob = new Golfer("Bob", "Ray");
                Change(phone, ann, u => u.Private = true);
                bob.Follow(ann);
                phone.SignIn(ann.Email);
                phone.Press("Profile");
                phone.TapNear("label: Followers");

                // Once approved, the row's Approve button is replaced by Options.
                Assert.Contains("button: Options", phone.Tap("button: Approve"));
                Assert.True(phone.OnServer(s => s.FindFollow(bob.Id, ann.Id) is { Pending: false }));
            }
        }

        [Fact]
        public void FollowerOptionsAreSavedOnTheServer()
        {
            using (var phone = new PhoneFixture())
            {
                Golfer ann = new Golfer("Ann", "Lee"), bob = new Golfer("Bob", "Ray");
                bob.Follow(ann);
                phone.SignIn(ann.Email);
                phone.Press("Profile");
                phone.TapNear("label: Followers");
                var screen = phone.Tap("button: Options");
                Assert.Contains("popup: ManageFollowerModalPage", screen);
                // Notify is checked by default; the toggles below flip all three boxes.
                Assert.Contains("[1] check box: [x]\nlabel: Notify", screen);
                foreach (var box in new[] { 1, 2, 3 })
                    phone.Run($"toggle {box}");
                phone.Tap("button: Save");

                var follow = phone.OnServer(s => s.FindFollow(bob.Id, ann.Id));
                // After the toggles the server's follow has notifications off and the other two
                // options on.
                Assert.Equal((false, true, true), (follow.Notify, follow.PostScore, follow.Muted));
            }
        }

        [Fact]
        public void FindFriendsSuggestsGolfersOnceThePhoneHasALocation()
        {
            using (var phone = new PhoneFixture())
            {
                Golfer ann = new Golfer("Ann", "Lee"), bob = new Golfer("Bob", "Ray");
                Change(phone, ann, u => u.CountryCode = "US");
                // Both users share a country code; only the suggested user has a country name,
                // which the suggestion shows.
                Change(phone, bob, u => (u.CountryCode, u.CountryName) = ("US", "United States"));
                phone.SignIn(ann.Email);

                // With no location the suggestions list stays empty.
                Assert.DoesNotContain("row:", FindFriends(phone, "Suggestions"));
                phone.Run("back");
                phone.Run("geo fix 40.1 -83.1");
                var screen = FindFriends(phone, "Suggestions");
                Assert.Contains("label: Bob Ray\n  label: United States\n  [", screen);
                Assert.Contains("button: Follow", screen);
            }
        }

        [Fact]
        public void FindFriendsByName()
        {
            using (var phone = new PhoneFixture())
            {
                Golfer ann = new Golfer("Ann", "Lee"), bob = new Golfer("Bob", "Ray");
                // A third golfer exists only to be found by the second search.
                new Golfer("Cid", "Moe");
                phone.SignIn(ann.Email);
                FindFriends(phone, "Search");

                // The lowercase term still finds the capitalised name.
                var screen = phone.Run($"search {phone.Number("search (Search by name)")} bob");
                Assert.Equal(1, Rows(screen));
                Assert.Contains("label: Bob Ray\n  [", screen);
                // A new search replaces the results of the last one.
                screen = phone.Run($"search {phone.Number("search (Search by name)")} cid");
                Assert.Equal(1, Rows(screen));
                Assert.Contains("label: Cid Moe\n  [", screen);
            }
        }

        [Fact]
        public void InvitingAContactComposesAnEmailOrAnSms()
        {
            using (var phone = new PhoneFixture())
            {
                phone.SignIn(new Golfer("Ann", "Lee").Email);
                // Each contact command gives an email, a phone number and a name; a dash leaves
                // that field empty.
                phone.Run("contact dee@example.com +15550100 Dee Fox");
                phone.Run("contact - +15550101 Eve Hart");
                FindFriends(phone, "Contacts");

                // A contact with both an email and a phone number offers a choice between them.
                Assert.Contains("buttons: Email: dee@example.com | SMS: +15550100 | Cancel", phone.TapNear("label: Dee Fox"));
                phone.Run("answer Email: dee@example.com");
                // A contact with only a phone number gets the SMS straight away, with no choice
                // offered.
                phone.TapNear("label: Eve Hart");
                Assert.Contains("email to dee@example.com: Join me on ZaldeTra / I use ZaldeTra for golf GPS and scoring. Join me!", phone.Phone.Output);
                Assert.Contains("sms to +15550101: I use ZaldeTra for golf GPS and scoring. Join me!", phone.Phone.Output);
            }
        }

        [Fact]
        public void EmptyNameSearchAndEmptyCommentDoNothing()
        {
            using (var phone = new PhoneFixture())
            {
                Golfer ann = new Golfer("Ann", "Lee"), bob = new Golfer("Bob", "Ray");
                bob.Round(new DateTime(2025, 5, 1));
                ann.Follow(bob);
                phone.SignIn(ann.Email);
                FindFriends(phone, "Search");
                // A blank search term lists nobody.
                Assert.DoesNotContain("row:", phone.Run($"search {phone.Number("search (Search by name)")} "));

                phone.Run("back");
                phone.Press("Feed");
                phone.TapNear("label: Kestrel Hollow Golf Club");
                phone.Tap("button: 0 (image glyph f075)");
                phone.Tap("toolbar: Comments");
                // Submitting an empty comment adds no row, and the server stores no comment.
                Assert.DoesNotContain("row:", phone.Tap("button: Submit"));
                Assert.Empty(phone.OnServer(s => s.Comments));
            }
        }

        [Fact]
        public void FeedLeavesOutPendingFollowsAndOnlyOthersNamesOpenAProfile()
        {
            using (var phone = new PhoneFixture())
            {
                Golfer ann = new Golfer("Ann", "Lee"), bob = new Golfer("Bob", "Ray"), cid = new Golfer("Cid", "Moe");
                // The account is private, so the follow below stays pending and its rounds stay
                // out of the feed.
                Change(phone, cid, u => u.Private = true);
                ann.Round(new DateTime(2025, 5, 1));
                bob.Round(new DateTime(2025, 5, 2));
                cid.Round(new DateTime(2025, 5, 3));
                ann.Follow(bob);
                ann.Follow(cid);

                var screen = phone.SignIn(ann.Email);
                // The two rows are the user's own round and the round of the public account they
                // follow.
                Assert.Equal(2, Rows(screen));
                Assert.DoesNotContain("Cid Moe", screen);
                // Tapping one's own name leaves the feed as it is.
                Assert.Contains("page: NewsFeedPage", phone.TapNear("label: Ann Lee"));
                // Another golfer's name opens their profile, headed by a stock portrait.
                Assert.Contains("page: ViewUserPage \"Profile\"\nimage: https://portraits.example/Stock/Thumb/StockUserMA.png\nlabel: Bob Ray", phone.TapNear("label: Bob Ray"));
            }
        }

        [Fact]
        public void DeniedContactsPermissionLeavesTheListEmptyAndAsksAgainOnEachVisit()
        {
            using (var phone = new PhoneFixture())
            {
                phone.SignIn(new Golfer("Ann", "Lee").Email);
                phone.Run("contact dee@example.com - Dee Fox");
                // Contacts permission is denied after sign-in and before the Contacts tab is first
                // opened.
                PhoneStandIn.ContactsPermission = PermissionStatus.Denied;

                Assert.DoesNotContain("Dee Fox", FindFriends(phone, "Contacts"));
                phone.Run($"toggle {phone.Near("label: Search")}");
                Assert.DoesNotContain("Dee Fox", phone.Run($"toggle {phone.Near("label: Contacts")}"));
                // The permission is asked for again on each visit to the tab: twice here, and
                // denied both times.
                Assert.Equal(2, phone.Phone.Output.Count(l => l == "permission ContactsRead: Denied"));
            }
        }
    }
}
