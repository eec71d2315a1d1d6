// Stand-in for Android.App of the Android OS (Mono.Android): activities, services, the activity manager, notifications and the manifest attributes.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;

namespace Android.App
{
    public class Application : Context
    {
        public static Context Context { get; internal set; }
    }

    public class Activity : Context
    {
        readonly View content = new View();
        ScreenOrientation orientation = ScreenOrientation.Unspecified;

        public Intent Intent { get; set; }

        public ScreenOrientation RequestedOrientation
        {
            get => orientation;
            set
            {
                orientation = value;
                AndroidStandIn.Print("screen orientation: " + value);
            }
        }

        /// <summary>
        /// Only Android.Resource.Id.Content finds a view here: it returns the one View the activity
        /// holds, and any other id gives null. Android instead searches the activity's view
        /// hierarchy for that id.
        /// </summary>
        public View FindViewById(int id) => id == Android.Resource.Id.Content ? content : null;

        protected internal virtual void OnCreate(Bundle savedInstanceState) { }
        protected internal virtual void OnStart() { }
        protected internal virtual void OnRestart() { }
        protected internal virtual void OnResume() { }
        protected internal virtual void OnPause() { }
        protected internal virtual void OnStop() { }
        protected internal virtual void OnDestroy() { }
        protected internal virtual void OnNewIntent(Intent intent) { }

        // The root activity goes to the background, as Android does for a launcher activity.
        public virtual void OnBackPressed() => AndroidStandIn.Stop();

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults) { }
    }

    public enum StartCommandResult
    {
        Sticky = 1
    }

    public enum StartCommandFlags
    {
    }

    public abstract class Service : Context
    {
        int foregroundId = -1;

        public abstract IBinder OnBind(Intent intent);

        public virtual void OnCreate() { }

        public virtual StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId) => StartCommandResult.Sticky;

        public virtual void OnDestroy() { }

        public void StartForeground(int id, Notification notification)
        {
            foregroundId = id;
            AndroidStandIn.Notifications[id] = notification;
            AndroidStandIn.Print($"foreground service {GetType().Name}, notification {id}: {notification}");
        }

        public void StopForeground(bool removeNotification)
        {
            if (removeNotification)
                AndroidStandIn.Notifications.Remove(foregroundId);
            foregroundId = -1;
        }
    }

    public enum Importance
    {
        Foreground = 100,
        ForegroundService = 125,
        Visible = 200,
        Cached = 400
    }

    public class ActivityManager : Java.Lang.Object
    {
        public class RunningAppProcessInfo : Java.Lang.Object
        {
            public Importance Importance { get; set; }
        }

        public static void GetMyMemoryState(RunningAppProcessInfo outState)
        {
            // This stub sets Importance only from AndroidStandIn.Resumed and from whether
            // AndroidStandIn.Services has entries, giving Foreground, else ForegroundService, else
            // Cached. Visible is never set. Android reports the process's actual state.
            outState.Importance = AndroidStandIn.Resumed ? Importance.Foreground : AndroidStandIn.Services.Count > 0 ? Importance.ForegroundService : Importance.Cached;
        }
    }

    public class Notification : Java.Lang.Object
    {
        internal string Title, Text;

        public PendingIntent ContentIntent { get; internal set; }

        public override string ToString() => $"{Title}: {Text}";
    }

    public enum NotificationImportance
    {
        Low = 2,
        Default = 3
    }

    public class NotificationChannel : Java.Lang.Object
    {
        public NotificationChannel(string id, Java.Lang.ICharSequence name, NotificationImportance importance)
        {
            Id = id;
            Importance = importance;
        }

        public string Id { get; }
        public string Description { get; set; }
        public NotificationImportance Importance { get; set; }
    }

    public class NotificationManager : Java.Lang.Object
    {
        internal static NotificationManager Instance = new NotificationManager();
        readonly Dictionary<string, NotificationChannel> channels = new Dictionary<string, NotificationChannel>();

        public NotificationChannel GetNotificationChannel(string channelId) => channels.GetValueOrDefault(channelId);

        /// <summary>
        /// A channel whose id is already stored is left as it was, so a new description or
        /// importance is ignored. Android updates the name and description of an existing channel.
        /// </summary>
        public void CreateNotificationChannel(NotificationChannel channel) => channels.TryAdd(channel.Id, channel);

        public void Notify(int id, Notification notification)
        {
            AndroidStandIn.Notifications[id] = notification;
            AndroidStandIn.Print($"notification {id}: {notification}");
        }
    }

    [Flags]
    public enum PendingIntentFlags
    {
        UpdateCurrent = 134217728
    }

    public class PendingIntent : Java.Lang.Object
    {
        internal static readonly Dictionary<(Type, int), PendingIntent> Activities = new Dictionary<(Type, int), PendingIntent>();
        Intent intent;

        // The same target and request code give the same pending intent; UpdateCurrent puts the new extras into it.
        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags)
        {
            // Only the target class and the request code are compared. Android also compares the
            // intent's action, data and categories when it matches a pending intent.
            if (!Activities.TryGetValue((intent.Component, requestCode), out var pending))
                Activities[(intent.Component, requestCode)] = pending = new PendingIntent { intent = intent };
            else if (flags.HasFlag(PendingIntentFlags.UpdateCurrent))
                pending.intent = intent;
            return pending;
        }

        public void Send() => AndroidStandIn.StartActivity(intent);
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public bool MainLauncher { get; set; }
        public bool NoHistory { get; set; }
        public LaunchMode LaunchMode { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions)
        {
            Actions = actions;
        }

        public string[] Actions { get; }
        public string[] Categories { get; set; }
        public string DataScheme { get; set; }
        public string DataHost { get; set; }
        public string DataPathPrefix { get; set; }
        public bool AutoVerify { get; set; }
    }
}
