/*
 * The Android side of IFirebaseAnalyticsService. Both shorter LogEvent overloads funnel into the
 * dictionary one, which copies each pair into a Bundle and passes it to the FirebaseAnalytics
 * instance for the application context.
 */
using System.Collections.Generic;
using Android.OS;
using Firebase.Analytics;
using ZaldeTra.Interfaces;

namespace ZaldeTra.Droid.Helpers
{
    /// <summary>
    /// Sends shared-code analytics events to Firebase Analytics, with the parameters as string
    /// values of a bundle.
    /// </summary>
    public class FirebaseAnalyticsImplementation : IFirebaseAnalyticsService
    {
        FirebaseAnalytics Analytics => FirebaseAnalytics.GetInstance(Android.App.Application.Context);

        public void LogEvent(string eventName)
        {
            // The cast selects the dictionary overload over the string one, and a null dictionary
            // makes the event go out with a null bundle.
            LogEvent(eventName, (Dictionary<string, string>)null);
        }

        public void LogEvent(string eventName, string paramName, string value)
        {
            LogEvent(eventName, new Dictionary<string, string> { { paramName, value } });
        }

        public void LogEvent(string eventName, Dictionary<string, string> parameters)
        {
            Bundle bundle = null;

            if (parameters != null)
            {
                bundle = new Bundle();

                foreach (var parameter in parameters)
                {
                    bundle.PutString(parameter.Key, parameter.Value);
                }
            }

            Analytics.LogEvent(eventName, bundle);
        }

        public void SetUserId(string userId)
        {
            Analytics.SetUserId(userId);
        }
    }
}
