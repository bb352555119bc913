// Stand-in for Android.App's notifications: NotificationManager.Notify hands the notification
// to the stand-in device ("notification: title: text"); channels are only kept.
using System.Collections.Generic;
using Java.Lang;
using StandIn;

namespace Android.App
{
    public class NotificationManager
    {
        private readonly Dictionary<string, NotificationChannel> _channels = new Dictionary<string, NotificationChannel>();

        public void CreateNotificationChannel(NotificationChannel channel)
        {
            lock (_channels)
            {
                _channels[channel.Id] = channel;
            }
        }

        /// <summary>
        /// The id is ignored in this stub, so every call is shown, whereas Android replaces a
        /// notification that is posted again with the same id.
        /// </summary>
        public void Notify(int id, Notification notification)
        {
            DeviceHub.Show("notification", notification.Title + ": " + (notification.BigText ?? notification.Text));
        }
    }

    public class NotificationChannel
    {
        public NotificationChannel(string id, ICharSequence name, NotificationImportance importance)
        {
            Id = id;
            Name = name?.ToString();
            Importance = importance;
        }

        internal string Id { get; }

        internal string Name { get; }

        internal NotificationImportance Importance { get; }

        internal bool Vibrates { get; private set; }

        public NotificationVisibility LockscreenVisibility { get; set; }

        public void EnableVibration(bool vibration)
        {
            Vibrates = vibration;
        }
    }

    /// <summary>A built notification (NotificationCompat.Builder.Build).</summary>
    public class Notification
    {
        internal Notification(string channelId, string title, string text, string bigText, PendingIntent contentIntent)
        {
            ChannelId = channelId;
            Title = title;
            Text = text;
            BigText = bigText;
            ContentIntent = contentIntent;
        }

        internal string ChannelId { get; }

        internal string Title { get; }

        internal string Text { get; }

        internal string BigText { get; }

        internal PendingIntent ContentIntent { get; }
    }

    public enum NotificationImportance
    {
        High = 4
    }

    public enum NotificationVisibility
    {
        Public = 1
    }
}
