// Stand-in for Xamarin.Essentials.Preferences: string values kept in the file
// shared_prefs/essentials.prefs of the device's data folder, one "key=value" line each
// (backslash, newline and '=' escaped). The file is read on every call, since the device
// folder can change between runs.
using System.Collections.Generic;
using System.IO;
using System.Text;
using StandIn;

namespace Xamarin.Essentials
{
    /// <summary>
    /// Only string values exist here, with no Remove or Clear; Essentials also stores bools,
    /// numbers and dates.
    /// </summary>
    public static class Preferences
    {
        private static readonly object Gate = new object();

        private static string FilePath => Path.Combine(DeviceHub.DataDir, "shared_prefs", "essentials.prefs");

        public static bool ContainsKey(string key)
        {
            lock (Gate)
            {
                return Read().ContainsKey(key);
            }
        }

        public static string Get(string key, string defaultValue)
        {
            lock (Gate)
            {
                return Read().TryGetValue(key, out var value) ? value : defaultValue;
            }
        }

        /// <summary>Stores the value; null removes the key.</summary>
        public static void Set(string key, string value)
        {
            lock (Gate)
            {
                var values = Read();
                if (value == null)
                {
                    values.Remove(key);
                }
                else
                {
                    values[key] = value;
                }
                Write(values);
            }
        }

        private static Dictionary<string, string> Read()
        {
            var values = new Dictionary<string, string>();
            if (!File.Exists(FilePath))
            {
                return values;
            }
            foreach (var line in File.ReadAllLines(FilePath, Encoding.UTF8))
            {
                var split = FindSeparator(line);
                if (split < 0)
                {
                    continue;
                }
                values[Unescape(line.Substring(0, split))] = Unescape(line.Substring(split + 1));
            }
            return values;
        }

        private static void Write(Dictionary<string, string> values)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            var text = new StringBuilder();
            foreach (var pair in values)
            {
                text.Append(Escape(pair.Key)).Append('=').Append(Escape(pair.Value)).Append('\n');
            }
            var temp = FilePath + ".tmp";
            File.WriteAllText(temp, text.ToString(), new UTF8Encoding(false));
            if (File.Exists(FilePath))
            {
                File.Delete(FilePath);
            }
            File.Move(temp, FilePath);
        }

        /// <summary>The first '=' that is not escaped.</summary>
        private static int FindSeparator(string line)
        {
            for (var i = 0; i < line.Length; i++)
            {
                if (line[i] == '\\')
                {
                    i++;
                }
                else if (line[i] == '=')
                {
                    return i;
                }
            }
            return -1;
        }

        private static string Escape(string text)
        {
            return text.Replace("\\", "\\\\").Replace("\n", "\\n").Replace("\r", "\\r").Replace("=", "\\=");
        }

        private static string Unescape(string text)
        {
            var result = new StringBuilder(text.Length);
            for (var i = 0; i < text.Length; i++)
            {
                if (text[i] == '\\' && i + 1 < text.Length)
                {
                    i++;
                    result.Append(text[i] == 'n' ? '\n' : text[i] == 'r' ? '\r' : text[i]);
                }
                else
                {
                    result.Append(text[i]);
                }
            }
            return result.ToString();
        }
    }
}
