/*
 * Launcher activity with the splash theme: it starts MainActivity at once and closes itself, so
 * the splash shows only while the app starts.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Widget;

namespace SmartAccount.Droid
{
    [Activity(Theme = "@style/MyTheme.Splash", MainLauncher = true, NoHistory = true)]
    public class SplashActivity : Activity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            try
            {
                base.OnCreate(savedInstanceState);
                var LandingView = new Intent(this, typeof(MainActivity));
                StartActivity(LandingView);
                // Finishing keeps Back on MainActivity from returning to the splash.
                this.Finish();
            }
            catch
            {

            }
        }
    }
}
