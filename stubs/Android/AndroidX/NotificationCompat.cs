// Stand-in for AndroidX.Core.App.NotificationCompat: the builder keeps what is set and builds an
// Android.App.Notification, which NotificationManager.Notify hands to the stand-in device.
using Android.App;
using Android.Content;

namespace AndroidX.Core.App
{
    public static class NotificationCompat
    {
        public class Builder
        {
            private readonly string _channelId;
            private PendingIntent _contentIntent;
            private string _title;
            private string _text;
            private Style _style;

            public Builder(Context context, string channelId)
            {
                _channelId = channelId;
            }

            public Builder SetContentIntent(PendingIntent intent)
            {
                _contentIntent = intent;
                return this;
            }

            public Builder SetContentTitle(string title)
            {
                _title = title;
                return this;
            }

            public Builder SetContentText(string text)
            {
                _text = text;
                return this;
            }

            /// <summary>
            /// SetSmallIcon, SetPriority, SetWhen, SetAutoCancel and SetDefaults ignore their
            /// arguments in this stub, while AndroidX's builder applies each one to the built
            /// notification.
            /// </summary>
            public Builder SetSmallIcon(int icon)
            {
                return this;
            }

            public Builder SetStyle(Style style)
            {
                _style = style;
                return this;
            }

            public Builder SetPriority(int priority)
            {
                return this;
            }

            public Builder SetWhen(long when)
            {
                return this;
            }

            public Builder SetAutoCancel(bool autoCancel)
            {
                return this;
            }

            public Builder SetDefaults(int defaults)
            {
                return this;
            }

            public Notification Build()
            {
                return new Notification(_channelId, _title, _text, (_style as BigTextStyle)?.Text, _contentIntent);
            }
        }

        public abstract class Style
        {
        }

        public class BigTextStyle : Style
        {
            internal string Text { get; private set; }

            public BigTextStyle BigText(string text)
            {
                Text = text;
                return this;
            }
        }
    }
}
