// Stand-in for Android.Content.Context: the app's view of the stand-in device: its package,
// system services, storage folders and content resolver. Starting an intent that names an
// activity type launches that activity (StandIn.Activities); any other intent (a link, a share
// chooser, a settings screen) is shown by the device as an "intent" line.
using System.Collections.Generic;
using System.IO;
using Android.App;
using Android.Content.PM;
using Android.Content.Res;
using Android.Net;
using Android.OS;
using StandIn;

namespace Android.Content
{
    public abstract class Context
    {
        public const string ConnectivityService = "connectivity";

        private static readonly Dictionary<string, object> Services = new Dictionary<string, object>
        {
            { "alarm", new AlarmManager() },
            { ConnectivityService, new ConnectivityManager() },
            { "notification", new NotificationManager() },
            { "power", new PowerManager() }
        };

        private static readonly PackageManager DevicePackageManager = new PackageManager();

        private static readonly ContentResolver DeviceContentResolver = new ContentResolver();

        private static readonly Resources DeviceResources = new Resources();

        public string PackageName => DeviceHub.PackageName;

        public PackageManager PackageManager => DevicePackageManager;

        public ContentResolver ContentResolver => DeviceContentResolver;

        public Resources Resources => DeviceResources;

        /// <summary>"alarm", "connectivity", "notification" or "power"; otherwise null.</summary>
        public object GetSystemService(string name)
        {
            return name != null && Services.TryGetValue(name, out var service) ? service : null;
        }

        public void StartActivity(Intent intent)
        {
            if (intent.Component != null && typeof(Activity).IsAssignableFrom(intent.Component))
            {
                Activities.Launch(intent.Component, intent);
            }
            else
            {
                DeviceHub.Show("intent", intent.ToString());
            }
        }

        /// <summary>The app's folder on external storage, or its subfolder of that type (such as
        /// "Download"); made if missing.</summary>
        public Java.IO.File GetExternalFilesDir(string type)
        {
            var path = string.IsNullOrEmpty(type) ? DeviceHub.AppExternalFilesDir : Path.Combine(DeviceHub.AppExternalFilesDir, type);
            Directory.CreateDirectory(path);
            return new Java.IO.File(Path.GetFullPath(path));
        }
    }
}
