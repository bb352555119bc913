// Stand-in for Xamarin.Essentials.DeviceDisplay: the stand-in device's screen, in pixels.
using StandIn;

namespace Xamarin.Essentials
{
    public static class DeviceDisplay
    {
        public static DisplayInfo MainDisplayInfo => new DisplayInfo(DeviceHub.DisplayHeightPixels);
    }

    public readonly struct DisplayInfo
    {
        public DisplayInfo(double height)
        {
            Height = height;
        }

        public double Height { get; }
    }
}
