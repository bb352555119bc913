// Stand-in for AndroidX.Core.Content.FileProvider: the content:// Uri of a file, which
// ContentResolver maps back to the real file.
using Android.Content;

namespace AndroidX.Core.Content
{
    public static class FileProvider
    {
        public static Android.Net.Uri GetUriForFile(Context context, string authority, Java.IO.File file)
        {
            return Android.Net.Uri.ForContent(authority, file);
        }
    }
}
