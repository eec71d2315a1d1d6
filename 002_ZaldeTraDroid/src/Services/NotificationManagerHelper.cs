/*
 * Builds and posts Android notifications that open MainActivity when tapped. The constructor looks
 * up the system NotificationManager and, on Android 8.0 and later, registers the app's channel if
 * it is not already present, so notifications built afterwards can target that channel id.
 * CreateNotification returns a notification that callers such as the GPS service pass to
 * StartForeground, while PublishNotification builds one and posts it under a caller-given id.
 */
using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using AndroidX.Core.App;

namespace ZaldeTra.Droid.Services
{
    public class NotificationManagerHelper
    {
        const string channelId = "golf_fronter_gps";
        const string channelName = "BrariVia GPS";
        const string channelDescription = "Channel for receiving notifications from BrariVia GPS";

        /// <summary>
        /// Assigned in CreateNotificationChannel before the version check, so it is set on every
        /// API level and PublishNotification can use it.
        /// </summary>
        NotificationManager manager;

        public NotificationManagerHelper()
        {
            CreateNotificationChannel();
        }

        public void PublishNotification(int id, string intentKey, string title, string message)
        {
            var notification = CreateNotification(intentKey, title, message);
            manager.Notify(id, notification);
        }

        public Notification CreateNotification(string intentKey, string title, string message)
        {
            Intent resultIntent = new Intent(Android.App.Application.Context, typeof(MainActivity));

            // The key travels as an extra named IntentKey, so the opened activity receives it.
            resultIntent.PutExtra("IntentKey", intentKey);

            // Request code 0 with UpdateCurrent makes these notifications share one PendingIntent,
            // and its extras are replaced on each call, so an older notification opens with the
            // newest IntentKey.
            PendingIntent resultPendingIntent = PendingIntent.GetActivity(Android.App.Application.Context,
                                                                           0,
                                                                           resultIntent,
                                                                           PendingIntentFlags.UpdateCurrent);

            var builder = new NotificationCompat.Builder(Application.Context, channelId)
                            .SetContentIntent(resultPendingIntent)
                            .SetLargeIcon(BitmapFactory.DecodeResource(Android.App.Application.Context.Resources, Resource.Drawable.gf_single_square_golfer_and_flag_icon_512x512))
                            .SetSmallIcon(Resource.Drawable.gf_single_square_golfer_and_flag_icon_512x512)
                            .SetContentTitle(title)
                            .SetContentText(message);

            return builder.Build();
        }

        void CreateNotificationChannel()
        {
            manager = (NotificationManager)Android.App.Application.Context.GetSystemService(Context.NotificationService);

            // Notification channels exist only from API 26; older versions skip this step, and the
            // builder ignores the channel id there.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
            {
                // Skips creation when a channel with this id is already registered.
                if (manager.GetNotificationChannel(channelId) == null)
                {
                    var channelNameJava = new Java.Lang.String(channelName);

                    var channel = new NotificationChannel(channelId, channelNameJava, NotificationImportance.Default)
                    {
                        Description = channelDescription,
                        Importance = NotificationImportance.Low
                    };

                    manager.CreateNotificationChannel(channel);
                }
            }
        }
    }
}
