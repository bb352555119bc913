// Stand-in for Xamarin.Essentials.Share: the share sheet is the stand-in device's "share" line.
using System.Threading.Tasks;
using StandIn;

namespace Xamarin.Essentials
{
    public static class Share
    {
        public static Task RequestAsync(ShareTextRequest request)
        {
            DeviceHub.Show("share", request.Text);
            return Task.CompletedTask;
        }
    }

    public class ShareTextRequest
    {
        public string Text { get; set; }
    }
}
