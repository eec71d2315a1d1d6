/*
 * Runs an Android foreground service that reads GPS fixes and broadcasts them through
 * Xamarin.Forms MessagingCenter. The start intent carries a JSON GpsStartServiceMessage, which
 * OnStartCommand uses to post the ongoing notification built by NotificationManagerHelper and to
 * request GPS updates at the given interval. OnLocationChanged copies each fix into a
 * GpsUpdateLocationMessage sent under "GpsUpdateLocation", and failures are sent under "GpsError".
 * OnDestroy unregisters the listener, and ClearAgps is a separate static helper that wipes cached
 * GPS aiding data.
 */
using Android.App;
using Android.Content;
using Android.Locations;
using Android.OS;
using ZaldeTra.Messages;
using Newtonsoft.Json;
using System;
using Xamarin.Forms;

namespace ZaldeTra.Droid.Services
{
    [Service]
    public class GpsServiceDroid : Android.App.Service, ILocationListener
    {
        public event EventHandler<LocationChangedEventArgs> LocationChanged = delegate { };
        public const int SERVICE_RUNNING_NOTIFICATION_ID = 10345;

        /// <summary>
        /// Fetched from the application context when the service object is created, so it is ready
        /// before OnStartCommand runs.
        /// </summary>
        protected LocationManager _locationManager = (LocationManager)Android.App.Application.Context.GetSystemService(Context.LocationService);

        public override IBinder OnBind(Intent intent)
        {
            return null;
        }

        public override Android.App.StartCommandResult OnStartCommand(Intent intent, Android.App.StartCommandFlags flags, int startId)
        {
            // When Android restarts a sticky service, the intent can be null; in that case, or
            // when there is no payload, no notification or location updates are started.
            var serialized = intent?.GetStringExtra("GpsStartServiceMessage");

            if (!string.IsNullOrEmpty(serialized))
            {
                GpsStartServiceMessage gpsStartMsg = JsonConvert.DeserializeObject<GpsStartServiceMessage>(serialized);

                var notificationManagerHelper = new NotificationManagerHelper();

                var notification = notificationManagerHelper.CreateNotification(gpsStartMsg.IntentKey, gpsStartMsg.NotificationTitle, gpsStartMsg.NotificationMessage);

                // Promotes the service to the foreground, tied to the notification, using the id
                // supplied in the start message.
                StartForeground(gpsStartMsg.NotificationId, notification);

                StartLocationUpdates(gpsStartMsg.TimeInterval);
            }

            // Sticky asks Android to recreate the service after it is killed and to call this
            // method again with a null intent.
            return Android.App.StartCommandResult.Sticky;
        }

        public override void OnDestroy()
        {
            if (_locationManager != null)
            {
                _locationManager.RemoveUpdates(this);
            }

            base.OnDestroy();
        }

        public void StartLocationUpdates(long timeInterval)
        {
            Criteria criteria = new Criteria
            {
                Accuracy = Accuracy.Fine,
                PowerRequirement = Power.NoRequirement
            };

            // The minimum time is the caller's interval in milliseconds and the minimum distance
            // is 0, so updates are limited only by time; this service is the listener.
            _locationManager.RequestLocationUpdates(LocationManager.GpsProvider, timeInterval, 0, this);
        }

        public void OnLocationChanged(Location location)
        {
            try
            {
                if (location != null)
                {
                    var message = new GpsUpdateLocationMessage
                    {
                        Latitude = location.Latitude,
                        Longitude = location.Longitude,
                        Accuracy = location.Accuracy
                    };

                    // Subscribers may update UI, so the send is marshalled onto the main thread.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // Send a message notifying other classes of the location change
                        MessagingCenter.Send(message, "GpsUpdateLocation");
                    });
                }
            }
            catch (Exception exc)
            {
                App.Log.Error("GpsServiceDroid.cs", exc.Message);

                var message = new GpsErrorMessage
                {
                    ErrorMessage = exc.Message
                };

                Device.BeginInvokeOnMainThread(() =>
                {
                    MessagingCenter.Send(message, "GpsError");
                });
            }
        }

        public void OnStatusChanged(string provider, Availability status, Bundle extras) { }

        public void OnProviderDisabled(string provider) { }

        public void OnProviderEnabled(string provider) { }

        /// <summary>
        /// Needs no running service instance; any exception from the provider commands is logged
        /// and swallowed.
        /// </summary>
        public static void ClearAgps()
        {
            try
            {
                var locationManager = (LocationManager)Android.App.Application.Context.GetSystemService(Context.LocationService);

                //Makes sure that the AGPS state is cleared
                //Resets ephemeris and almanac data causing the GPS to obtain a new reading without its cached state
                locationManager.SendExtraCommand(LocationManager.GpsProvider, "delete_aiding_data", null);

                // The same empty bundle is passed to both injection commands.
                Bundle extras = new Bundle();
                locationManager.SendExtraCommand(LocationManager.GpsProvider, "force_xtra_injection", extras);
                locationManager.SendExtraCommand(LocationManager.GpsProvider, "force_time_injection", extras);
            }
            catch (Exception exc)
            {
                App.Log.Error("GpsServiceDroid.cs", exc.Message);
            }
        }
    }
}
