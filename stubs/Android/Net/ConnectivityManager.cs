// Stand-in for Android.Net.ConnectivityManager: connected while the stand-in device is online
// (StandIn.DeviceHub.Online).
namespace Android.Net
{
    public class ConnectivityManager
    {
        public NetworkInfo ActiveNetworkInfo => new NetworkInfo();
    }

    public class NetworkInfo
    {
        public bool IsConnected => StandIn.DeviceHub.Online;
    }
}
