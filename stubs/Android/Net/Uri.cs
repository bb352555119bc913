// Stand-in for Android.Net.Uri: a URI string. Uris of files (FromFile, and the content:// ones
// FileProvider makes) keep the real path, percent-encoded, so ContentResolver can open it.
using System.IO;
using System.Linq;

namespace Android.Net
{
    public sealed class Uri
    {
        private const string FileScheme = "file://";
        private const string ContentScheme = "content://";
        private const string ContentRoot = "/root";

        private readonly string _text;

        private Uri(string text)
        {
            _text = text;
        }

        /// <summary>The real file behind a file:// Uri or a FileProvider content:// Uri;
        /// otherwise null.</summary>
        internal string LocalPath
        {
            get
            {
                if (_text.StartsWith(FileScheme))
                {
                    return System.Uri.UnescapeDataString(_text.Substring(FileScheme.Length));
                }
                if (_text.StartsWith(ContentScheme))
                {
                    var slash = _text.IndexOf('/', ContentScheme.Length);
                    if (slash >= 0 && _text.Substring(slash).StartsWith(ContentRoot + "/"))
                    {
                        return System.Uri.UnescapeDataString(_text.Substring(slash + ContentRoot.Length));
                    }
                }
                return null;
            }
        }

        public static Uri Parse(string uriString)
        {
            return new Uri(uriString);
        }

        public static Uri FromParts(string scheme, string ssp, string fragment)
        {
            return new Uri(scheme + ":" + System.Uri.EscapeDataString(ssp ?? string.Empty)
                + (fragment == null ? string.Empty : "#" + System.Uri.EscapeDataString(fragment)));
        }

        public static Uri FromFile(Java.IO.File file)
        {
            return new Uri(FileScheme + EncodePath(file.Path));
        }

        /// <summary>The content:// Uri FileProvider gives a file under that authority.</summary>
        internal static Uri ForContent(string authority, Java.IO.File file)
        {
            return new Uri(ContentScheme + authority + ContentRoot + EncodePath(file.Path));
        }

        public override string ToString()
        {
            return _text;
        }

        private static string EncodePath(string path)
        {
            var full = Path.GetFullPath(path).Replace('\\', '/');
            return string.Join("/", full.Split('/').Select(System.Uri.EscapeDataString));
        }
    }
}
