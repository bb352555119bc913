// Stand-in for the Android device itself: the folder that holds its storage, and what the
// platform would show to the person (intents, notifications, alarms, links, calls, SMS).
// The stand-in device (stubs/AndroidHost) prints what is shown and answers the requests.
using System;
using System.Collections.Generic;
using System.IO;

namespace StandIn
{
    public static class DeviceHub
    {
        /// <summary>The device folder; the host sets it before the app starts.</summary>
        public static string Root { get; set; } = Path.Combine(Directory.GetCurrentDirectory(), "device");

        /// <summary>The app's private files (HOME, Environment.SpecialFolder.Personal).</summary>
        public static string DataDir => Path.Combine(Root, "data");

        /// <summary>External storage (/sdcard).</summary>
        public static string ExternalDir => Path.Combine(Root, "sdcard");

        /// <summary>The app's package name, as its manifest gives it.</summary>
        public const string PackageName = "com.companyname.SmartAccount";

        /// <summary>The app's own folder on external storage (Context.GetExternalFilesDir).</summary>
        public static string AppExternalFilesDir => Path.Combine(ExternalDir, "Android", "data", PackageName, "files");

        /// <summary>The app's cache folder (copies of picked photos).</summary>
        public static string CacheDir => Path.Combine(Root, "cache");

        /// <summary>The screen in pixels and its density (DisplayMetrics, DeviceDisplay).</summary>
        public static int DisplayWidthPixels { get; set; } = 1080;

        public static int DisplayHeightPixels { get; set; } = 2340;

        public static float DisplayDensity { get; set; } = 3f;

        /// <summary>Whether the device has a network connection (typed command: network on|off).</summary>
        public static bool Online { get; set; } = true;

        /// <summary>Everything shown by the device, in order, as "kind: text".</summary>
        public static readonly List<string> Shown = new List<string>();

        public static event Action<string> Showing;

        public static void Show(string kind, string text)
        {
            var line = kind + ": " + text;
            lock (Shown) Shown.Add(line);
            Showing?.Invoke(line);
        }

        /// <summary>Screens waiting for a file from the person (picker, camera, save-as, open);
        /// the host answers the oldest with a path, or null to cancel.</summary>
        public static readonly List<FileRequest> FileRequests = new List<FileRequest>();

        public static void RequestFile(string what, Action<string> answer)
        {
            lock (FileRequests) FileRequests.Add(new FileRequest { What = what, Answer = answer });
            Show("screen", what);
        }

        /// <summary>Called by FormsAppCompatActivity.LoadApplication with the Xamarin.Forms
        /// Application; the host starts it and shows its pages.</summary>
        public static Action<object> ApplicationLoaded;

        /// <summary>Called when the app ends its process (JavaSystem.Exit).</summary>
        public static Action<int> Exited;

        /// <summary>Repeating alarms set through the AlarmManager; the host delivers them.</summary>
        public static readonly List<Alarm> Alarms = new List<Alarm>();
    }

    public class FileRequest
    {
        public string What;
        public Action<string> Answer;
    }

    public class Alarm
    {
        public int RequestCode;
        public long TriggerAtMillis;
        public long IntervalMillis;
        public string Describe;
        public Action Deliver;
    }
}
