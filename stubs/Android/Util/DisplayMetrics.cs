// Stand-in for Android.Util.DisplayMetrics: the stand-in device's screen (DeviceHub).
using StandIn;

namespace Android.Util
{
    public class DisplayMetrics
    {
        public float Density => DeviceHub.DisplayDensity;

        public int HeightPixels => DeviceHub.DisplayHeightPixels;

        public int WidthPixels => DeviceHub.DisplayWidthPixels;
    }
}
