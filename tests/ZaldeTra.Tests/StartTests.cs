/*
 * Starts the app through the phone fixture, then checks the current activity, the main page and
 * the screen text for sign-up and sign-in buttons.
 */
using Android;
using Xamarin.Forms;
using Xunit;
using ZaldeTra.Droid;
using ZaldeTra.Forms;

namespace ZaldeTra.Tests
{
    public class StartTests
    {
        [Fact]
        public void AppStartsThroughMainActivityAndShowsTheSignInScreen()
        {
            // The using block disposes the fixture when the test ends, even if an assertion
            // throws.
            using (var phone = new PhoneFixture())
            {
                var screen = phone.Start();

                Assert.IsType<MainActivity>(AndroidStandIn.Activity);
                // The main page is read inside phone.Phone.Invoke rather than directly from the
                // test.
                Assert.IsType<LoginPage>(phone.Phone.Invoke(() => Application.Current.MainPage));
                Assert.StartsWith("page: LoginPage", screen);
                Assert.Contains("] button: Sign up", screen);
                Assert.Contains("] button: Sign in", screen);
            }
        }
    }
}
