// Stand-in for Android.OS.Environment: the stand-in device has emulated external storage and
// the app has no all-files access.
namespace Android.OS
{
    public static class Environment
    {
        public static string DirectoryDownloads => "Download";

        public static bool IsExternalStorageEmulated => true;

        public static bool IsExternalStorageManager => false;
    }
}
