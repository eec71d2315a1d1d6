/*
 * Message payloads for MessagingCenter; the empty classes carry no data, so only their type and
 * the message name matter.
 */
using System;
using ZaldeTra.Models;

namespace ZaldeTra.Messages
{
    public class OnResumeNotificationMessage { }

    public class GpsStopServiceMessage { }

    public class GpsClearAgpsMessage { }

    public class GpsStartServiceMessage
    {
        /// <summary>
        /// MainActivity serializes this whole message to JSON as an intent extra, so its properties
        /// must survive a JSON round trip.
        /// </summary>
        public string IntentKey { get; set; }
        public int NotificationId { get; set; }
        public string NotificationTitle { get; set; }
        public string NotificationMessage { get; set; }
        public long TimeInterval { get; set; }
    }

    public class GpsUpdateLocationMessage
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public double Accuracy { get; set; }
    }

    public class GpsErrorMessage
    {
        public string ErrorMessage { get; set; }
    }

    public class NotificationPublishMessage
    {
        public int Id { get; set; }
        public string IntentKey { get; set; }
        public string Title { get; set; }
        public string Message { get; set; }
    }

    public class ScreenOrientationMessage
    {
        /// <summary>
        /// MainActivity casts this value straight to Android's ScreenOrientation, so the enum's
        /// numeric values must match that enum's.
        /// </summary>
        public ScreenOrientationEnum RequestedOrientation { get; set; }
    }

    public class NewsFeedCommentUpdateMessage
    {
        public Guid RoundID { get; set; }
        public int CommentCount { get; set; }
    }

    public class AddNewsFeedItemMessage
    {
        public NewsFeedItem NewsItem { get; set; }
    }
}
