// Stand-in for Plugin.Settings (not served here): the entry point the app uses,
// CrossSettings.Current.
using System;
using Plugin.Settings.Abstractions;

namespace Plugin.Settings
{
    public static class CrossSettings
    {
        private static readonly Lazy<ISettings> Implementation = new Lazy<ISettings>(() => new FileSettings());

        public static bool IsSupported => true;

        public static ISettings Current => Implementation.Value;
    }
}
