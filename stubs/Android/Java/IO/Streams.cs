// Stand-in for Java.IO's file streams: FileInputStream and FileOutputStream over a real file
// (or a FileDescriptor from ContentResolver), and FileChannel for their Channel. Closing a
// channel closes its stream, as in Java. Open failures throw FileNotFoundException and
// read/write failures IOException, both Java.Lang.Exception as on Android.
using System;
using System.IO;

namespace Java.IO
{
    public class FileInputStream : IDisposable
    {
        private readonly FileStream _stream;

        public FileInputStream(File file)
        {
            _stream = Streams.Open(file.Path, FileMode.Open, FileAccess.Read);
        }

        /// <summary>
        /// Each call makes a new channel, unlike Java's getChannel, which returns the same one
        /// every time; all of them share this stream, so closing any of them closes it.
        /// </summary>
        public FileChannel Channel => new FileChannel(_stream);

        /// <summary>Reads into the buffer; the count read, or -1 at the end.</summary>
        public int Read(byte[] b)
        {
            var read = Streams.Guard(() => _stream.Read(b, 0, b.Length));
            return read == 0 && b.Length > 0 ? -1 : read;
        }

        public void Close()
        {
            _stream.Dispose();
        }

        public void Dispose()
        {
            Close();
        }
    }

    public class FileOutputStream : IDisposable
    {
        private readonly FileStream _stream;

        /// <summary>Writes the file from its start, made if missing.</summary>
        public FileOutputStream(File file)
        {
            _stream = Streams.Open(file.Path, FileMode.Create, FileAccess.Write);
        }

        public FileOutputStream(FileDescriptor fdObj)
        {
            _stream = fdObj.Stream;
        }

        /// <summary>
        /// As with FileInputStream, each call makes a new channel over the same stream, where Java
        /// returns one cached channel.
        /// </summary>
        public FileChannel Channel => new FileChannel(_stream);

        public void Write(byte[] b)
        {
            Write(b, 0, b.Length);
        }

        public void Write(byte[] b, int off, int len)
        {
            Streams.Guard(() =>
            {
                _stream.Write(b, off, len);
                return len;
            });
        }

        public void Flush()
        {
            Streams.Guard(() =>
            {
                _stream.Flush();
                return 0;
            });
        }

        public void Close()
        {
            _stream.Dispose();
        }

        public void Dispose()
        {
            Close();
        }
    }

    public class FileChannel
    {
        private readonly FileStream _stream;

        internal FileChannel(FileStream stream)
        {
            _stream = stream;
        }

        public long Size()
        {
            return Streams.Guard(() => _stream.Length);
        }

        /// <summary>Copies up to count bytes from src's position into this file at position;
        /// the number copied.</summary>
        public long TransferFrom(FileChannel src, long position, long count)
        {
            return Streams.Guard(() =>
            {
                if (position > _stream.Length)
                {
                    return 0L;
                }
                var keep = _stream.Position;
                _stream.Position = position;
                var buffer = new byte[81920];
                long done = 0;
                while (done < count)
                {
                    var read = src._stream.Read(buffer, 0, (int)Math.Min(buffer.Length, count - done));
                    if (read <= 0)
                    {
                        break;
                    }
                    _stream.Write(buffer, 0, read);
                    done += read;
                }
                _stream.Flush();
                _stream.Position = keep;
                return done;
            });
        }

        public void Close()
        {
            _stream.Dispose();
        }
    }

    /// <summary>An open file handed out by ContentResolver.OpenFileDescriptor.</summary>
    public sealed class FileDescriptor
    {
        internal FileDescriptor(FileStream stream)
        {
            Stream = stream;
        }

        internal FileStream Stream { get; }

        internal void Close()
        {
            Stream.Dispose();
        }
    }

    public class IOException : Java.Lang.Exception
    {
        public IOException(string message)
            : base(message)
        {
        }
    }

    public class FileNotFoundException : IOException
    {
        public FileNotFoundException(string message)
            : base(message)
        {
        }
    }

    internal static class Streams
    {
        public static FileStream Open(string path, FileMode mode, FileAccess access)
        {
            try
            {
                return new FileStream(path, mode, access, FileShare.ReadWrite | FileShare.Delete);
            }
            catch (System.Exception ex) when (ex is System.IO.IOException || ex is UnauthorizedAccessException)
            {
                throw new FileNotFoundException(path + ": " + ex.Message);
            }
        }

        public static T Guard<T>(Func<T> action)
        {
            try
            {
                return action();
            }
            catch (System.Exception ex) when (ex is System.IO.IOException || ex is ObjectDisposedException)
            {
                throw new IOException(ex.Message);
            }
        }
    }
}
