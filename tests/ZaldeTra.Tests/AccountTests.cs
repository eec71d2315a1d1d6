/*
 * Account and session tests that drive the app on a simulated phone. Each test builds a
 * PhoneFixture, sets up users or rounds on the server through OnServer, then taps, types and runs
 * commands. It asserts on the screen text those calls return, or on the lines the phone printed.
 * Saved preferences and the cached user are read inside Phone.Invoke. Restart disposes the phone
 * and starts a new one on the same data directory, to check what survives a restart.
 */
using System;
using System.Reflection;
using ApiServer;
using DeviceStandIn;
using Xamarin.Essentials;
using Xunit;
using ZaldeTra.Components;

namespace ZaldeTra.Tests
{
    public class AccountTests
    {
        // A shared score link on the app-link host that MainActivity declares.
        static string ScoreLink(object roundId) =>
            $"link https://{typeof(ZaldeTra.Droid.MainActivity).GetCustomAttribute<Android.App.IntentFilterAttribute>().DataHost}/game/viewscore/{roundId}";

        /// <summary>
        /// Creates a server-side account with a fixed name and the password secret1, which the GHIN
        /// test types in. It returns the server's User so a test can change it afterwards.
        /// </summary>
        static User Account(PhoneFixture phone, string email) => phone.OnServer(s => s.AddUser(email, "Cal", "Ode", "secret1"));

        // The phone switched off and on with the same app data; the server keeps running.
        static Phone Restart(PhoneFixture phone)
        {
            // The old phone is disposed before a new one is built on the same DataDirectory, so
            // only one phone runs at a time. The caller must dispose the phone returned here.
            phone.Phone.Dispose();
            var again = new Phone(phone.DataDirectory);
            again.Start();
            return again;
        }

        [Fact]
        public void RegisterStoresTheSessionCachesTheUserAndOpensTheTabs()
        {
            using (var phone = new PhoneFixture())
            {
                var screen = phone.SignUp("ann@example.com");

                Assert.Contains("page: NewsFeedPage", screen);
                // The saved session token is parsed as a GUID and looked up in the server's
                // Sessions, tying the phone's stored session to the new account.
                var token = Guid.Parse(phone.Phone.Invoke(() => Preferences.Get("session_token", "")));
                Assert.Equal("ann@example.com", phone.OnServer(s => s.Users[s.Sessions[token]].Email));
                // This reads the app's cached user detail, not the server, so it shows the
                // registration also stored the user locally.
                Assert.Equal("ann@example.com", phone.Phone.Invoke(() => Utilities.GetUserDetail().UserInfo.Email));
            }
        }

        [Fact]
        public void SignInWithEmailAndPasswordOpensTheTabs()
        {
            using (var phone = new PhoneFixture())
            {
                Account(phone, "cal@example.com");
                Assert.Contains("page: NewsFeedPage", phone.SignIn("cal@example.com"));
            }
        }

        [Fact]
        public void SignInWithGhinNumberOpensTheTabs()
        {
            using (var phone = new PhoneFixture())
            {
                var account = Account(phone, "cal@example.com");
                // The handicap number is set on the server before Start, so the GHIN sign-in finds
                // this account by number with the same password.
                phone.OnServer(s => account.HandicapNumber = "1234567");
                phone.Start();
                phone.Tap("Sign in with GHIN");
                phone.Type("entry (GHIN number)", "1234567");
                phone.Type("entry (GHIN password)", "secret1");
                Assert.Contains("page: NewsFeedPage", phone.Press("button: Sign in"));
            }
        }

        [Theory]
        [InlineData("g-logo", "Google User")]
        [InlineData("a-logo", "Apple User")]
        public void SignInWithGoogleOrAppleOpensTheTabsAsThatUser(string button, string name)
        {
            using (var phone = new PhoneFixture())
            {
                // Nothing is set up on the server first; the Profile tab must show the name the
                // Google or Apple sign-in comes back with.
                phone.Start();
                phone.Tap(button);
                Assert.Contains("label: " + name, phone.Press("Profile"));
            }
        }

        [Fact]
        public void ForgotPasswordOpensTheServersPageInTheBrowser()
        {
            using (var phone = new PhoneFixture())
            {
                phone.Start();
                phone.Press("button: Sign in");
                phone.Tap("Forgot password");
                // Output holds the lines the phone printed, and Browser.OpenAsync prints "browser:
                // " and the URI, so one line must match this text exactly.
                Assert.Contains($"browser: {ApiServerHost.Setting("ApiPath")}/Home/ForgotPassword", phone.Phone.Output);
            }
        }

        [Fact]
        public void RestartKeepsTheSessionAndRefreshesTheCachedUser()
        {
            using (var phone = new PhoneFixture())
            {
                phone.SignUp("ann@example.com");
                // The name changes on the server only after sign-up, while the cached user still
                // says Ann, so reading Anna after the restart shows the app refreshed it on start.
                phone.OnServer(s => s.FindEmail("ann@example.com").FirstName = "Anna");
                using (var again = Restart(phone))
                {
                    Assert.StartsWith("tabs:", again.Screen);
                    Assert.Equal("Anna", again.Invoke(() => Utilities.GetUserDetail().UserInfo.FirstName));
                }
            }
        }

        [Fact]
        public void LogOutReturnsToSignInAlsoAfterARestart()
        {
            using (var phone = new PhoneFixture())
            {
                phone.SignUp("ann@example.com");
                phone.Settings();
                // After logout the same restart check confirms the saved session is gone, not just
                // that the page changed.
                Assert.StartsWith("page: LoginPage", phone.TapNear("label: Logout"));
                using (var again = Restart(phone))
                    Assert.StartsWith("page: LoginPage", again.Screen);
            }
        }

        [Fact]
        public void SharedScoreLinkOpensTheScoreOverTheTabsAfterAFreshSignIn()
        {
            using (var phone = new PhoneFixture())
            {
                var owner = Account(phone, "cal@example.com");
                var round = phone.OnServer(s =>
                {
                    // The round belongs to the other account, so the link opens another player's
                    // score.
                    var r = new ScoreInformation { RoundId = Guid.NewGuid(), PersonId = owner.UserId, CourseName = "Old Links", RoundDate = DateTime.Today };
                    s.Compute(r);
                    return s.Rounds[r.RoundId] = r;
                });
                // Sign-up happens after the round exists, so the link reaches an app that has just
                // signed in.
                phone.SignUp("ann@example.com");

                var screen = phone.Run(ScoreLink(round.RoundId));
                Assert.StartsWith("page: ViewScorePage", screen);
                Assert.Contains("label: Old Links", screen);
                // Going back must land on the news feed, which shows the score page was pushed
                // over the tabs.
                Assert.Contains("page: NewsFeedPage", phone.Run("back"));
            }
        }

        [Fact]
        public void SignInMistakesShowTheServersAnswerAndStayOnSignIn()
        {
            using (var phone = new PhoneFixture())
            {
                Account(phone, "cal@example.com");
                // This email differs from the existing one only in letter case and must be
                // rejected as a duplicate.
                var screen = phone.SignUp("CAL@example.com");
                Assert.Contains("alert: Create account failed", screen);
                Assert.Contains("An account with this email address already exists.", screen);

                phone.Run("answer OK");
                phone.Tap("label: Back");
                phone.Press("button: Sign in");
                phone.Type("entry (Email or username)", "cal@example.com");
                phone.Type("entry (Password)", "wrong");
                screen = phone.Tap("button: Login");
                Assert.Contains("alert: Login failed", screen);
                Assert.Contains("The login details are not authorized.", screen);
                Assert.StartsWith("page: LoginPage", phone.Run("answer OK"));
                // After the failed login, no session token may be stored.
                Assert.Empty(phone.Phone.Invoke(() => Preferences.Get("session_token", "")));
            }
        }

        [Fact]
        public void ScoreLinkToAnUnknownOrMalformedRoundLeavesTheTabs()
        {
            using (var phone = new PhoneFixture())
            {
                phone.SignUp("ann@example.com");
                // A well-formed but unknown round id comes first, then text that is not a GUID.
                // After both, the tabs must still show and no output line may start with "crash".
                phone.Run(ScoreLink(Guid.NewGuid()));
                Assert.Contains("page: NewsFeedPage", phone.Run(ScoreLink("not-a-round")));
                Assert.DoesNotContain(phone.Phone.Output, line => line.StartsWith("crash"));
            }
        }
    }
}
