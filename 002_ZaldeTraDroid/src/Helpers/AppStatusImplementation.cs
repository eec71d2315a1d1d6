using ZaldeTra.Interfaces;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using Android.OS;

namespace ZaldeTra.Droid.Helpers
{
    /// <summary>
    /// Reports foreground state and version name from the package info read once at construction.
    /// </summary>
    public class AppStatusImplementation : IAppStatusService
    {
        PackageInfo _appInfo;

        public AppStatusImplementation()
        {
            var context = Android.App.Application.Context;

            _appInfo = context.PackageManager.GetPackageInfo(context.PackageName, 0);
        }


        /// <summary>
        /// Gets whether if the app is running in the foreground or not
        /// </summary>
        /// <returns><c>true</c> if this is the foreground; otherwise, <c>false</c>.</returns>
        public bool IsForeground()
        {
            ActivityManager.RunningAppProcessInfo appProcessInfo = new ActivityManager.RunningAppProcessInfo();
            // Fills in the importance of this process; Visible also counts as foreground.
            ActivityManager.GetMyMemoryState(appProcessInfo);
            return (appProcessInfo.Importance == Importance.Foreground || appProcessInfo.Importance == Importance.Visible);
        }

        /// <summary>
        /// The version name is read once, at construction.
        /// </summary>
        public string GetVersionNumber() => _appInfo.VersionName;
    }
}
