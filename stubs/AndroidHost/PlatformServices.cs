// Part of the stand-in device: the Xamarin.Forms platform services an Android head would give
// (Device.PlatformServices, ticker, device info, system resources, isolated storage).
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using StandIn;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace SmartAccount.Host
{
    internal sealed class PlatformServices : IPlatformServices
    {
        private readonly MainThread main;
        private readonly Action quit;

        public PlatformServices(MainThread main, Action quit)
        {
            this.main = main;
            this.quit = quit;
        }

        public bool IsInvokeRequired => main.IsInvokeRequired;

        /// <summary>
        /// Always Light in this stub, whereas Android reports whether the system is in dark or
        /// light mode.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public string RuntimePlatform => Device.Android;

        public void BeginInvokeOnMainThread(Action action) => main.Post(_ => action(), null);

        public Ticker CreateTicker() => new ImmediateTicker(main);

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => Hex(SHA256.HashData(Encoding.UTF8.GetBytes(input)));

        public string GetMD5Hash(string input) => Hex(MD5.HashData(Encoding.UTF8.GetBytes(input)));

        /// <summary>Android's sizes in sp: plain numbers per NamedSize.</summary>
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 14;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                case NamedSize.Body: return 16;
                case NamedSize.Caption: return 12;
                case NamedSize.Header: return 96;
                case NamedSize.Subtitle: return 16;
                case NamedSize.Title: return 24;
                default:
                    return typeof(Button).IsAssignableFrom(targetElementType) || typeof(Label).IsAssignableFrom(targetElementType) ? 14 : 18;
            }
        }

        public Color GetNamedColor(string name) => Color.Default;

        /// <summary>
        /// Every request fails here, unlike Android, which downloads the resource over the network.
        /// </summary>
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) =>
            Task.FromException<Stream>(new IOException("The stand-in device has no network: " + uri));

        public IIsolatedStorageFile GetUserStoreForApplication() => new IsolatedStorage(DeviceHub.DataDir);

        /// <summary>
        /// The link is handed to the device hub to show, where Android would open it in another
        /// app.
        /// </summary>
        public void OpenUriAction(Uri uri) => DeviceHub.Show("link", uri.ToString());

        public void StartTimer(TimeSpan interval, Func<bool> callback) => main.StartTimer(interval, callback);

        public void QuitApplication() => quit();

        /// <summary>
        /// Gives a zero size for every view, where Android measures the native view.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) =>
            new SizeRequest(new Size(0, 0));

        private static string Hex(byte[] bytes) => string.Concat(bytes.Select(b => b.ToString("x2")));
    }

    /// <summary>Animations end at once (as on a device with animations off): every tick finishes them.</summary>
    internal sealed class ImmediateTicker : Ticker
    {
        private readonly MainThread main;
        private bool enabled;

        public ImmediateTicker(MainThread main)
        {
            this.main = main;
        }

        public override bool SystemEnabled => false;

        protected override void EnableTimer()
        {
            enabled = true;
            main.Post(_ =>
            {
                if (enabled)
                {
                    SendFinish();
                }
            }, null);
        }

        protected override void DisableTimer()
        {
            enabled = false;
        }
    }

    /// <summary>A phone of 360 x 780 dp at density 3.</summary>
    internal sealed class PhoneInfo : DeviceInfo
    {
        /// <summary>
        /// These are fixed figures here, while on Android they come from the display's metrics.
        /// </summary>
        public override Size PixelScreenSize => new Size(1080, 2340);

        public override Size ScaledScreenSize => new Size(360, 780);

        public override double ScalingFactor => 3;
    }

    internal sealed class SystemResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources()
        {
            var dictionary = new ResourceDictionary();
            dictionary[Device.Styles.TitleStyleKey] = Device.Styles.TitleStyle;
            dictionary[Device.Styles.SubtitleStyleKey] = Device.Styles.SubtitleStyle;
            dictionary[Device.Styles.BodyStyleKey] = Device.Styles.BodyStyle;
            dictionary[Device.Styles.CaptionStyleKey] = Device.Styles.CaptionStyle;
            dictionary[Device.Styles.ListItemTextStyleKey] = Device.Styles.ListItemTextStyle;
            dictionary[Device.Styles.ListItemDetailTextStyleKey] = Device.Styles.ListItemDetailTextStyle;
            return dictionary;
        }
    }

    /// <summary>The app's isolated storage: a folder in its private files.</summary>
    internal sealed class IsolatedStorage : IIsolatedStorageFile
    {
        private readonly string root;

        public IsolatedStorage(string root)
        {
            this.root = root;
        }

        private string Full(string path) => Path.Combine(root, path);

        public Task CreateDirectoryAsync(string path)
        {
            Directory.CreateDirectory(Full(path));
            return Task.CompletedTask;
        }

        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));

        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));

        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) =>
            Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) =>
            Task.FromResult<Stream>(new FileStream(Full(path), mode, access));

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) =>
            Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
    }
}
