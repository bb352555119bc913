// Stand-in for Xamarin.Forms.Forms (the Android platform's start-up class): Init only keeps the
// activity as Forms.Context; the stand-in device sets up Xamarin.Forms itself.
using Android.Content;
using Android.OS;

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static Context Context { get; private set; }

        public static void Init(Context activity, Bundle bundle)
        {
            Context = activity;
        }

        public static void SetFlags(params string[] flags)
        {
        }
    }
}
