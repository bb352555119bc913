// Stand-in for Android.OS.Build: the stand-in device runs Android 10 (API 29, Q), so backups
// and saved reports also open the save-as (CreateDocument) screen, and files live in the app's
// own external folder.
namespace Android.OS
{
    public static class Build
    {
        public static class VERSION
        {
            public static BuildVersionCodes SdkInt => BuildVersionCodes.Q;
        }
    }

    public enum BuildVersionCodes
    {
        M = 23,
        N = 24,
        O = 26,
        Q = 29
    }
}
