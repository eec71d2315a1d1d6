// Stand-in for the Android-only part of Xamarin.Essentials (Platform, WebAuthenticatorCallbackActivity), which the shared Essentials replacement leaves out.
using Android.OS;

namespace Xamarin.Essentials
{
    public static class Platform
    {
        public static global::Android.App.Activity CurrentActivity { get; private set; }

        public static void Init(global::Android.App.Activity activity, Bundle bundle) => CurrentActivity = activity;

        // Permission requests are answered by the device itself (PhoneStandIn), so no request waits on a result here.
        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, global::Android.Content.PM.Permission[] grantResults)
        {
        }
    }

    public class WebAuthenticatorCallbackActivity : global::Android.App.Activity
    {
    }
}
