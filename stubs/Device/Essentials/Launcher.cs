// Stand-in for Xamarin.Essentials.Launcher: every absolute URI can be opened, and opening one
// hands it to the stand-in device, which shows it as a "link".
using System;
using System.Threading.Tasks;
using StandIn;

namespace Xamarin.Essentials
{
    public static class Launcher
    {
        public static Task<bool> CanOpenAsync(string uri)
        {
            return Task.FromResult(Uri.TryCreate(uri, UriKind.Absolute, out _));
        }

        public static Task<bool> CanOpenAsync(Uri uri)
        {
            return Task.FromResult(uri != null && uri.IsAbsoluteUri);
        }

        public static Task OpenAsync(string uri)
        {
            DeviceHub.Show("link", uri);
            return Task.CompletedTask;
        }

        public static Task OpenAsync(Uri uri)
        {
            DeviceHub.Show("link", uri.OriginalString);
            return Task.CompletedTask;
        }
    }
}
