// Stand-in for Android.Content.ContentResolver: opens the real file behind a file:// Uri or a
// content:// Uri made by FileProvider (or handed back by a save-as or open screen).
using System.IO;
using Android.OS;

namespace Android.Content
{
    public class ContentResolver
    {
        public Stream OpenInputStream(Android.Net.Uri uri)
        {
            return new Android.Runtime.InputStreamInvoker(Open(uri, FileMode.Open, FileAccess.Read));
        }

        /// <summary>Mode "r" reads; a mode with "w" writes the file from its start, made if
        /// missing.</summary>
        public ParcelFileDescriptor OpenFileDescriptor(Android.Net.Uri uri, string mode)
        {
            var writing = mode != null && mode.Contains("w");
            var stream = writing ? Open(uri, FileMode.Create, FileAccess.Write) : Open(uri, FileMode.Open, FileAccess.Read);
            return new ParcelFileDescriptor(new Java.IO.FileDescriptor(stream));
        }

        private static FileStream Open(Android.Net.Uri uri, FileMode mode, FileAccess access)
        {
            var path = uri?.LocalPath;
            if (path == null)
            {
                throw new Java.IO.FileNotFoundException("No content provider: " + uri);
            }
            try
            {
                return new FileStream(path, mode, access, FileShare.ReadWrite | FileShare.Delete);
            }
            catch (IOException ex)
            {
                throw new Java.IO.FileNotFoundException(path + ": " + ex.Message);
            }
            catch (System.UnauthorizedAccessException ex)
            {
                throw new Java.IO.FileNotFoundException(path + ": " + ex.Message);
            }
        }
    }
}
