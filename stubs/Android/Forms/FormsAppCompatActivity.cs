// Stand-in for Xamarin.Forms.Platform.Android.FormsAppCompatActivity: LoadApplication makes the
// app current and hands it to the stand-in device (DeviceHub.ApplicationLoaded), which shows its
// pages.
using StandIn;

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : global::Android.App.Activity
    {
        public static int TabLayoutResource { get; set; }

        public static int ToolbarResource { get; set; }

        protected void LoadApplication(global::Xamarin.Forms.Application application)
        {
            global::Xamarin.Forms.Application.Current = application;
            DeviceHub.ApplicationLoaded?.Invoke(application);
        }
    }
}
