// Stand-in for Xamarin.Essentials.Platform, the Android part of Xamarin.Essentials (the rest is
// in stubs/Device): nothing to set up, and permissions are granted without asking.
using Android.App;
using Android.Content.PM;
using Android.OS;

namespace Xamarin.Essentials
{
    public static class Platform
    {
        public static void Init(Activity activity, Bundle bundle)
        {
        }

        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
        }
    }
}
