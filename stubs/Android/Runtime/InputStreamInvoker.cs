// Stand-in for Android.Runtime.InputStreamInvoker: the stream that ContentResolver.OpenInputStream
// hands back on a device. It reads forward only; it cannot seek and has no Length.
using System;
using System.IO;

namespace Android.Runtime
{
    public class InputStreamInvoker : Stream
    {
        private readonly Stream source;

        /// <summary>
        /// Takes a .NET stream here, where the Android class wraps a Java InputStream; each read
        /// goes straight to that stream.
        /// </summary>
        public InputStreamInvoker(Stream source)
        {
            this.source = source;
        }

        public override bool CanRead => true;
        public override bool CanSeek => false;
        public override bool CanWrite => false;
        public override long Length => throw new NotSupportedException();

        public override long Position
        {
            get => throw new NotSupportedException();
            set => throw new NotSupportedException();
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            return source.Read(buffer, offset, count);
        }

        public override void Flush()
        {
        }

        public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
        public override void SetLength(long value) => throw new NotSupportedException();
        public override void Write(byte[] buffer, int offset, int count) => throw new NotSupportedException();

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                source.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
