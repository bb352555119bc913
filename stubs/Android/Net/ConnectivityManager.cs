// Stand-in for Android.Net.ConnectivityManager: the stand-in device is always connected.
namespace Android.Net
{
    public class ConnectivityManager
    {
        public NetworkInfo ActiveNetworkInfo => new NetworkInfo();
    }

    public class NetworkInfo
    {
        public bool IsConnected => true;
    }
}
