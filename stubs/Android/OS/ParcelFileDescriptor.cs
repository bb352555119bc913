// Stand-in for Android.OS.ParcelFileDescriptor: an open file from ContentResolver.
using System;

namespace Android.OS
{
    public sealed class ParcelFileDescriptor : IDisposable
    {
        internal ParcelFileDescriptor(Java.IO.FileDescriptor fileDescriptor)
        {
            FileDescriptor = fileDescriptor;
        }

        public Java.IO.FileDescriptor FileDescriptor { get; }

        public void Dispose()
        {
            FileDescriptor.Close();
        }
    }
}
