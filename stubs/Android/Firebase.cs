// Stand-in for Firebase Analytics (Xamarin.Firebase.Analytics): events and the user id are written to the Android log.
using Android.Content;
using Android.OS;

namespace Firebase.Analytics
{
    public sealed class FirebaseAnalytics : Java.Lang.Object
    {
        static readonly FirebaseAnalytics instance = new FirebaseAnalytics();

        public static FirebaseAnalytics GetInstance(Context context) => instance;

        public void LogEvent(string name, Bundle parameters) => global::Android.Util.Log.Info("FA", $"Logging event: {name}, {parameters}");

        public void SetUserId(string id) => global::Android.Util.Log.Info("FA", "Setting user id: " + id);
    }
}
