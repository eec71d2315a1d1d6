/*
 * The order in OnCreate matters. Essentials and Forms are initialised before any DependencyService
 * or MessagingCenter use, and the services and subscriptions are set up before App is constructed.
 * App is loaded last, with a database path in the app data directory. Each subscription keys on a
 * message type plus a string name, so a sender must use the same pair to reach it, and permission
 * results are forwarded to Essentials.
 */
using System.IO;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using ZaldeTra.Components;
using ZaldeTra.Droid.Helpers;
using ZaldeTra.Droid.Services;
using ZaldeTra.Interfaces;
using ZaldeTra.Messages;

[assembly: ExportRenderer(typeof(BorderlessEntry), typeof(BorderlessEntryRenderer))]
[assembly: ExportRenderer(typeof(BorderlessEditor), typeof(BorderlessEditorRenderer))]
[assembly: ExportRenderer(typeof(BorderlessPicker), typeof(BorderlessPickerRenderer))]
[assembly: ExportRenderer(typeof(BorderlessDatePicker), typeof(BorderlessDatePickerRenderer))]

namespace ZaldeTra.Droid
{
    /// <summary>
    /// The app's start: initialises Forms and Essentials, registers the Android services, joins
    /// the messages only Android handles and loads the shared App. SingleTop, so a notification
    /// tap or an app link reaches the running activity through OnNewIntent.
    /// </summary>
    [Activity(Label = "ZaldeTra", Icon = "@drawable/gf_single_square_golfer_and_flag_icon_512x512", MainLauncher = true, LaunchMode = LaunchMode.SingleTop,
        ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.UiMode | ConfigChanges.SmallestScreenSize)]
    [IntentFilter(new[] { Intent.ActionView }, Categories = new[] { Intent.CategoryDefault, Intent.CategoryBrowsable },
        DataScheme = "https", DataHost = "brarivia.com", DataPathPrefix = "/game/viewscore/", AutoVerify = true)]
    public class MainActivity : FormsAppCompatActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Initialised before Forms, and before FileSystem.AppDataDirectory is read further
            // down.
            Xamarin.Essentials.Platform.Init(this, savedInstanceState);
            global::Xamarin.Forms.Forms.Init(this, savedInstanceState);

            // App's constructor fetches these at once, so they are registered before it runs.
            DependencyService.Register<ILogInterface, LogImplementation>();
            DependencyService.Register<IClickSoundService, ClickSoundServiceImplementation>();
            DependencyService.Register<IAppStatusService, AppStatusImplementation>();
            DependencyService.Register<IFirebaseAnalyticsService, FirebaseAnalyticsImplementation>();

            // The message reaches the service as a JSON string extra under the key
            // GpsStartServiceMessage, so whatever reads it needs that key and a JSON deserializer.
            MessagingCenter.Subscribe<GpsStartServiceMessage>(this, "GpsStartService", message =>
            {
                var intent = new Intent(this, typeof(GpsServiceDroid));
                intent.PutExtra("GpsStartServiceMessage", JsonConvert.SerializeObject(message));
                // StartForegroundService exists only from API level 26, and the started service
                // must call StartForeground soon after, or Android stops it.
                StartForegroundService(intent);
            });

            MessagingCenter.Subscribe<GpsStopServiceMessage>(this, "GpsStopService", message =>
            {
                // Stops the service named by its type; the intent carries no extras.
                StopService(new Intent(this, typeof(GpsServiceDroid)));
            });

            MessagingCenter.Subscribe<NotificationPublishMessage>(this, "NotificationPublish", message =>
            {
                new NotificationManagerHelper().PublishNotification(message.Id, message.IntentKey, message.Title, message.Message);
            });

            MessagingCenter.Subscribe<GpsClearAgpsMessage>(this, "GpsClearAgps", message =>
            {
                GpsServiceDroid.ClearAgps();
            });

            MessagingCenter.Subscribe<ScreenOrientationMessage>(this, "ScreenOrientationMode", message =>
            {
                // The cast does no mapping; it relies on ScreenOrientationEnum sharing
                // ScreenOrientation's numeric values.
                RequestedOrientation = (ScreenOrientation)message.RequestedOrientation;
            });

            // zaldetra.db3 in the per-app data directory, which App receives as its database path.
            string dbPath = Path.Combine(Xamarin.Essentials.FileSystem.AppDataDirectory, "zaldetra.db3");

            LoadApplication(new App(dbPath));
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
            // Essentials sees the result first so that its pending permission requests complete;
            // the base call keeps the activity's own handling.
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);

            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }
    }
}
