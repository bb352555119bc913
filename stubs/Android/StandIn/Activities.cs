// Stand-in for Android's activity manager: the stack of the app's activities that the stand-in
// device (stubs/AndroidHost) drives: it launches the MainLauncher activity, sends Back to the
// top one, and answers screens started for a result.
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;

namespace StandIn
{
    public static class Activities
    {
        private static readonly List<Activity> Started = new List<Activity>();

        /// <summary>The activity on top, or null when none is running.</summary>
        public static Activity Top
        {
            get
            {
                lock (Started)
                {
                    return Started.Count == 0 ? null : Started[Started.Count - 1];
                }
            }
        }

        /// <summary>The running activities, the top one last.</summary>
        public static IReadOnlyList<Activity> Stack
        {
            get
            {
                lock (Started)
                {
                    return Started.ToArray();
                }
            }
        }

        /// <summary>Creates the activity, gives it the intent, puts it on top and calls its
        /// OnCreate(null).</summary>
        public static Activity Launch(Type activityType, Intent intent = null)
        {
            var activity = (Activity)Activator.CreateInstance(activityType);
            activity.Intent = intent;
            lock (Started)
            {
                Started.Add(activity);
            }
            activity.PerformCreate(null);
            return activity;
        }

        /// <summary>The Back key: the top activity's OnBackPressed.</summary>
        public static void BackPressed()
        {
            Top?.OnBackPressed();
        }

        /// <summary>The answer of a screen started for a result: the activity's
        /// OnActivityResult.</summary>
        public static void DeliverResult(Activity activity, int requestCode, Result resultCode, Intent data)
        {
            activity.PerformActivityResult(requestCode, resultCode, data);
        }

        internal static void Remove(Activity activity)
        {
            lock (Started)
            {
                Started.Remove(activity);
            }
        }
    }
}
