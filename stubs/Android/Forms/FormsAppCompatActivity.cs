// Stand-in for Xamarin.Forms.Platform.Android.FormsAppCompatActivity: LoadApplication makes the
// app current and hands it to the stand-in device (DeviceHub.ApplicationLoaded), which shows its
// pages; Back goes to the Forms pages first, as on Android.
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

        /// <summary>The top modal page (else the main page) gets Back first: its OnBackButtonPressed
        /// runs and a navigation page pops its page. Only when no page takes it does the activity
        /// finish.</summary>
        public override void OnBackPressed()
        {
            var app = global::Xamarin.Forms.Application.Current;
            var modals = app?.NavigationProxy.ModalStack;
            var page = modals != null && modals.Count > 0 ? modals[modals.Count - 1] : app?.MainPage;
            if (page != null && page.SendBackButtonPressed())
            {
                return;
            }
            base.OnBackPressed();
        }
    }
}
