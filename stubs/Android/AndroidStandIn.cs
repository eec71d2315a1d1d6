// Stand-in for the Android system side (activity manager, service and notification managers): the state the device stand-in (stubs/Device) drives and reads.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Locations;
using Xamarin.Essentials;

namespace Android
{
    public static class AndroidStandIn
    {
        static readonly XNamespace android = "http://schemas.android.com/apk/res/android";
        static int startId;
        static Assembly app;
        static SynchronizationContext mainContext;

        public static string PackageName { get; private set; }
        public static string VersionName { get; private set; }
        public static Activity Activity { get; private set; }
        public static bool Resumed { get; private set; }
        public static Dictionary<Type, Service> Services { get; } = new Dictionary<Type, Service>();
        public static SortedDictionary<int, Notification> Notifications { get; } = new SortedDictionary<int, Notification>();
        public static List<ILocationListener> LocationListeners { get; } = new List<ILocationListener>();
        public static List<object> Dialogs { get; } = new List<object>();

        internal static void Print(string line) => PhoneStandIn.Output?.Invoke(line);

        // Installs the app as Android reads its manifest; called on the main thread.
        public static void Install(Assembly app)
        {
            AndroidStandIn.app = app;
            using (var stream = app.GetManifestResourceStream("AndroidManifest.xml"))
            {
                var manifest = XDocument.Load(stream).Root;
                PackageName = (string)manifest.Attribute("package");
                VersionName = (string)manifest.Attribute(android + "versionName");
            }
            mainContext = SynchronizationContext.Current;
            Application.Context = new Application();
        }

        public static Type FindLauncher(Assembly app) =>
            app.GetTypes().First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);

        // An intent without a component goes to the app's activity whose intent filter takes its action, scheme and host, else to the browser.
        static Type Resolve(Intent intent)
        {
            var uri = new Uri(intent.Data.ToString());
            // This stub matches only action, scheme and host and ignores the filter's path prefix,
            // unlike Android, which also requires the path to match.
            return app.GetTypes().FirstOrDefault(t => t.GetCustomAttributes<IntentFilterAttribute>().Any(f =>
                f.Actions.Contains(intent.Action) && f.DataScheme == uri.Scheme && (f.DataHost == null || f.DataHost == uri.Host)));
        }

        public static void StartActivity(Intent intent)
        {
            intent.Component ??= Resolve(intent);
            if (intent.Component == null)
            {
                Print("browser: " + intent.Data);
                return;
            }
            // In this stub a SingleTop activity already on top gets OnNewIntent while it may still
            // be resumed, unlike Android, which always pauses it before delivering the new intent.
            if (Activity != null && Activity.GetType() == intent.Component && Activity.GetType().GetCustomAttribute<ActivityAttribute>()?.LaunchMode == LaunchMode.SingleTop)
            {
                Activity.OnNewIntent(intent);
                Resume();
                return;
            }
            // This stub pauses and stops the old activity before the new one is created and then
            // drops it without OnDestroy, unlike Android, which stops the old one only after the
            // new one resumes and keeps it on the back stack.
            if (Activity != null)
                Stop();
            Activity = (Activity)Activator.CreateInstance(intent.Component);
            Activity.Intent = intent;
            Activity.OnCreate(null);
            Activity.OnStart();
            Activity.OnResume();
            Resumed = true;
        }

        // The activity goes to the background (pause, stop); nothing happens when it is there already.
        public static void Stop()
        {
            if (!Resumed)
                return;
            Activity.OnPause();
            Resumed = false;
            Activity.OnStop();
        }

        public static void Resume()
        {
            if (Resumed)
                return;
            Activity.OnRestart();
            Activity.OnStart();
            Activity.OnResume();
            Resumed = true;
        }

        public static void StartService(Intent intent)
        {
            mainContext.Post(_ =>
            {
                if (!Services.TryGetValue(intent.Component, out var service))
                {
                    Services[intent.Component] = service = (Service)Activator.CreateInstance(intent.Component);
                    service.OnCreate();
                }
                service.OnStartCommand(intent, 0, ++startId);
            }, null);
        }

        public static void StopService(Intent intent)
        {
            mainContext.Post(_ =>
            {
                if (Services.Remove(intent.Component, out var service))
                {
                    service.StopForeground(true);
                    service.OnDestroy();
                }
            }, null);
        }

        // The process ends: the activity and the services are destroyed and the system state is cleared.
        public static void Shutdown()
        {
            if (Activity != null)
            {
                Stop();
                Activity.OnDestroy();
            }
            foreach (var service in Services.Values)
                service.OnDestroy();
            Activity = null;
            Services.Clear();
            PendingIntent.Activities.Clear();
            NotificationManager.Instance = new NotificationManager();
            LocationManager.Instance = new LocationManager();
            Notifications.Clear();
            LocationListeners.Clear();
            Dialogs.Clear();
        }
    }
}
