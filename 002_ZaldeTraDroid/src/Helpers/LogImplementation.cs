/*
 * Sends each of the shared logging interface's five levels straight to the matching Android logcat
 * priority, passing the caller's tag and message through unchanged, so entries can be filtered by
 * that tag in logcat.
 */
using ZaldeTra.Interfaces;

namespace ZaldeTra.Droid.Helpers
{
    public class LogImplementation : ILogInterface
    {
        public LogImplementation() { }

        public void Debug(string TAG, string message)
        {
            Android.Util.Log.Debug(TAG, message);
        }

        public void Error(string TAG, string message)
        {
            Android.Util.Log.Error(TAG, message);
        }

        public void Info(string TAG, string message)
        {
            Android.Util.Log.Info(TAG, message);
        }

        public void Verbose(string TAG, string message)
        {
            Android.Util.Log.Verbose(TAG, message);
        }

        public void Warn(string TAG, string message)
        {
            Android.Util.Log.Warn(TAG, message);
        }
    }
}
