// Stand-in for Plugin.Settings (not served here): the settings of the device, kept as a JSON
// object of invariant strings in shared_prefs/settings.json under the app's private folder
// (Environment.SpecialFolder.Personal). The path is resolved and the file read on every call,
// since the device folder can change between runs.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;
using Plugin.Settings.Abstractions;

namespace Plugin.Settings
{
    internal sealed class FileSettings : ISettings
    {
        private static readonly object Gate = new object();

        /// <summary>
        /// The settings file of the current device folder. DoNotVerify: on .NET 8 and later
        /// Personal is $HOME/Documents and, without it, reads as "" while that folder does not
        /// exist yet; the first write creates it.
        /// </summary>
        public static string FilePath =>
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.DoNotVerify),
                "shared_prefs", "settings.json");

        public T GetValueOrDefault<T>(string key, T defaultValue)
        {
            lock (Gate)
            {
                if (!Read().TryGetValue(key, out var text) || text == null)
                {
                    return defaultValue;
                }
                try
                {
                    return (T)FromText(text, typeof(T));
                }
                catch (Exception ex) when (ex is FormatException || ex is InvalidCastException || ex is OverflowException)
                {
                    return defaultValue;
                }
            }
        }

        public bool AddOrUpdateValue<T>(string key, T value)
        {
            lock (Gate)
            {
                var values = Read();
                if (value == null)
                {
                    if (!values.Remove(key))
                    {
                        return false;
                    }
                }
                else
                {
                    var text = ToText(value);
                    if (values.TryGetValue(key, out var old) && old == text)
                    {
                        return false;
                    }
                    values[key] = text;
                }
                Write(values);
                return true;
            }
        }

        public bool Contains(string key)
        {
            lock (Gate)
            {
                return Read().ContainsKey(key);
            }
        }

        private static string ToText(object value)
        {
            switch (value)
            {
                case string s:
                    return s;
                case DateTime d:
                    return d.ToString("o", CultureInfo.InvariantCulture);
                default:
                    return Convert.ToString(value, CultureInfo.InvariantCulture);
            }
        }

        private static object FromText(string text, Type type)
        {
            var target = Nullable.GetUnderlyingType(type) ?? type;
            if (target == typeof(string) || target == typeof(object))
            {
                return text;
            }
            if (target == typeof(DateTime))
            {
                return DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
            }
            if (target == typeof(Guid))
            {
                return Guid.Parse(text);
            }
            if (target.IsEnum)
            {
                return Enum.Parse(target, text);
            }
            return Convert.ChangeType(text, target, CultureInfo.InvariantCulture);
        }

        private static Dictionary<string, string> Read()
        {
            var path = FilePath;
            if (!File.Exists(path))
            {
                return new Dictionary<string, string>();
            }
            try
            {
                return JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(path))
                    ?? new Dictionary<string, string>();
            }
            catch (JsonException)
            {
                // A damaged file reads as no settings, as a lost preferences file would.
                return new Dictionary<string, string>();
            }
        }

        private static void Write(Dictionary<string, string> values)
        {
            var path = FilePath;
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            var temp = path + ".tmp";
            File.WriteAllText(temp, JsonConvert.SerializeObject(values, Formatting.Indented));
            if (File.Exists(path))
            {
                File.Replace(temp, path, null);
            }
            else
            {
                File.Move(temp, path);
            }
        }
    }
}
