using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using SmartAccount.Host;
using SQLite;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SmartAccount.Tests
{
    /// <summary>
    /// Starts the app on a fresh stand-in device, as the start command does, and reads what it
    /// stored.
    /// </summary>
    public abstract class AppTest : IDisposable
    {
        protected readonly string Device = Path.Combine(Path.GetTempPath(), "sa-test-" + Guid.NewGuid().ToString("N"));
        protected Phone Phone;
        protected string Screen;

        static AppTest()
        {
            // A new start of the app is a new process on Android: its static state starts empty.
            Phone.ResetApp = () =>
            {
                var field = typeof(App).GetField("database", BindingFlags.NonPublic | BindingFlags.Static);
                (field.GetValue(null) as SmartAccountDB)?.database?.CloseAsync().Wait();
                field.SetValue(null, null);
                SQLiteAsyncConnection.ResetPool();
                App.isRunning = false;
                // The texts' culture (Models.lang), read once per process from the language setting.
                typeof(Models.lang).GetField("resourceCulture", BindingFlags.NonPublic | BindingFlags.Static)
                    .SetValue(null, Xamarin.Forms.DependencyService.Get<SmartAccount.lang.ILocalize>().GetCurrentCultureInfo());
            };
        }

        /// <summary>Starts (or starts again) the app on this test's device.</summary>
        protected string Start()
        {
            Phone = new Phone();
            return Screen = Phone.Start(Device);
        }

        /// <summary>Runs typed commands one after another; returns the output of the last.</summary>
        protected string Run(params string[] commands)
        {
            foreach (var command in commands)
            {
                Screen = Phone.Run(command);
                Assert.DoesNotContain("! ", Screen.Split('\n').Select(l => l.Length > 2 ? l.Substring(0, 2) : l));
                Assert.DoesNotContain("* crash:", Screen);
            }
            return Screen;
        }

        /// <summary>Runs steps on a device set to another region: its culture's date and number forms.</summary>
        protected static void InRegion(string culture, Action steps)
        {
            var was = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo(culture);
            try
            {
                steps();
            }
            finally
            {
                CultureInfo.CurrentCulture = was;
            }
        }

        protected string DataFile(params string[] parts) => Path.Combine(new[] { Device, "data" }.Concat(parts).ToArray());

        /// <summary>The app's database, as it is on the device.</summary>
        protected SQLiteConnection Db()
        {
            return new SQLiteConnection(Path.Combine(Device, "Library", "Databases", "SAccount.db3"));
        }

        public void Dispose()
        {
            Phone?.Dispose();
            try
            {
                Directory.Delete(Device, true);
            }
            catch (IOException)
            {
            }
        }
    }
}
