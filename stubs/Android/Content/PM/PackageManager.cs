// Stand-in for Android.Content.PM: the manifest's enums and the package manager of the stand-in
// device, on which no other app is installed.
using System;

namespace Android.Content.PM
{
    public class PackageManager
    {
        /// <summary>No other app is installed on the stand-in device: always null.</summary>
        public Intent GetLaunchIntentForPackage(string packageName)
        {
            return null;
        }

        public PackageInfo GetPackageInfo(string packageName, int flags)
        {
            return new PackageInfo();
        }
    }

    public class PackageInfo
    {
        public string VersionName => "1.0";
    }

    [Flags]
    public enum ConfigChanges
    {
        Orientation = 128,
        ScreenSize = 1024
    }

    public enum LaunchMode
    {
        SingleTop = 1
    }

    public enum Permission
    {
        Denied = -1,
        Granted = 0
    }
}
