// Stand-in for Android.App.PendingIntent: an intent kept with its context and request code, for
// an alarm (broadcast) or a notification tap (activity).
using Android.Content;

namespace Android.App
{
    public sealed class PendingIntent
    {
        private PendingIntent(Context context, int requestCode, Intent intent)
        {
            Context = context;
            RequestCode = requestCode;
            Intent = intent;
        }

        internal Context Context { get; }

        internal int RequestCode { get; }

        internal Intent Intent { get; }

        public static PendingIntent GetBroadcast(Context context, int requestCode, Intent intent, PendingIntentFlags flags)
        {
            return new PendingIntent(context, requestCode, intent);
        }

        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags)
        {
            return new PendingIntent(context, requestCode, intent);
        }
    }

    public enum PendingIntentFlags
    {
        UpdateCurrent = 134217728
    }
}
