// Stand-in for Android.App.Activity: a screen on the stand-in device's activity stack
// (StandIn.Activities). Starting an activity type launches it there; any other intent is shown
// by the device. A start for a result becomes a file request, answered through OnActivityResult.
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using StandIn;

namespace Android.App
{
    public class Activity : Context
    {
        /// <summary>The intent that started this activity.</summary>
        public Intent Intent { get; set; }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        /// <summary>By default Back finishes the activity.</summary>
        public virtual void OnBackPressed()
        {
            Finish();
        }

        protected virtual void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
        }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
        }

        /// <summary>Asks the device for a file (a save-as or open screen); the answer, a path or
        /// null for cancel, comes back through OnActivityResult with a file:// Uri as Data.</summary>
        public void StartActivityForResult(Intent intent, int requestCode)
        {
            DeviceHub.RequestFile(intent.DescribeScreen(), path =>
            {
                Activities.DeliverResult(this, requestCode, path == null ? Result.Canceled : Result.Ok,
                    path == null ? null : new Intent { Data = Android.Net.Uri.FromFile(new Java.IO.File(path)) });
            });
        }

        /// <summary>Takes the activity off the stack.</summary>
        public void Finish()
        {
            Activities.Remove(this);
        }

        internal void PerformCreate(Bundle savedInstanceState)
        {
            OnCreate(savedInstanceState);
        }

        internal void PerformActivityResult(int requestCode, Result resultCode, Intent data)
        {
            OnActivityResult(requestCode, resultCode, data);
        }
    }
}
