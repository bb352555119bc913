// Stand-in for Android.Content.Res.Resources: the screen metrics of the stand-in device.
using Android.Util;

namespace Android.Content.Res
{
    public class Resources
    {
        public DisplayMetrics DisplayMetrics { get; } = new DisplayMetrics();
    }
}
