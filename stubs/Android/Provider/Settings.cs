// Stand-in for Android.Provider.Settings and DocumentsContract: the settings screens' actions,
// and Secure.AndroidId, an id made once per device folder (a random 64-bit hex value kept in
// the file android_id of DeviceHub.Root).
using System;
using System.IO;
using Android.Content;
using StandIn;

namespace Android.Provider
{
    public class Settings
    {
        public const string ActionRequestIgnoreBatteryOptimizations = "android.settings.REQUEST_IGNORE_BATTERY_OPTIMIZATIONS";
        public const string ActionManageAllFilesAccessPermission = "android.settings.MANAGE_ALL_FILES_ACCESS_PERMISSION";

        public class Secure
        {
            public const string AndroidId = "android_id";

            private static readonly object Gate = new object();

            /// <summary>Only AndroidId is known; any other name gives null.</summary>
            public static string GetString(ContentResolver resolver, string name)
            {
                if (name != AndroidId)
                {
                    return null;
                }
                lock (Gate)
                {
                    var file = Path.Combine(DeviceHub.Root, "android_id");
                    if (File.Exists(file))
                    {
                        var id = File.ReadAllText(file).Trim();
                        if (id.Length > 0)
                        {
                            return id;
                        }
                    }
                    var bytes = Guid.NewGuid().ToByteArray();
                    var made = BitConverter.ToString(bytes, 0, 8).Replace("-", string.Empty).ToLowerInvariant();
                    Directory.CreateDirectory(DeviceHub.Root);
                    File.WriteAllText(file, made);
                    return made;
                }
            }
        }
    }

    public static class DocumentsContract
    {
        public const string ExtraInitialUri = "android.provider.extra.INITIAL_URI";
    }
}
