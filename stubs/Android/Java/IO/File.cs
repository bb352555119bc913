// Stand-in for Java.IO.File: a path on the stand-in device, over System.IO. The path is kept as
// Java keeps it (repeated and trailing '/' dropped).
using System.IO;
using System.Text;

namespace Java.IO
{
    public class File
    {
        public File(string pathname)
        {
            Path = Normalize(pathname);
        }

        public File(string parent, string child)
        {
            if (child == null)
            {
                throw new System.NullReferenceException("child is null");
            }
            Path = parent == null ? Normalize(child) : Normalize((parent.Length == 0 ? "/" : parent + "/") + child);
        }

        public File(File parent, string child)
            : this(parent?.Path, child)
        {
        }

        public string Path { get; }

        public bool Exists()
        {
            return System.IO.File.Exists(Path) || Directory.Exists(Path);
        }

        /// <summary>Makes this folder if its parent folder exists; true if it was made.</summary>
        public bool Mkdir()
        {
            try
            {
                if (Exists())
                {
                    return false;
                }
                var parent = System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(Path));
                if (parent != null && !Directory.Exists(parent))
                {
                    return false;
                }
                Directory.CreateDirectory(Path);
                return true;
            }
            catch (System.Exception)
            {
                return false;
            }
        }

        public bool CanWrite()
        {
            // Any existing folder counts as writable with no permission check, unlike Java's
            // canWrite, which checks write access for folders too.
            if (Directory.Exists(Path))
            {
                return true;
            }
            return System.IO.File.Exists(Path) && (System.IO.File.GetAttributes(Path) & FileAttributes.ReadOnly) == 0;
        }

        /// <summary>Makes an empty file if there is none; true if it was made.</summary>
        public bool CreateNewFile()
        {
            if (Exists())
            {
                return false;
            }
            try
            {
                using (new FileStream(Path, FileMode.CreateNew, FileAccess.Write))
                {
                }
                return true;
            }
            catch (DirectoryNotFoundException)
            {
                throw new IOException("No such file or directory: " + Path);
            }
            catch (System.IO.IOException) when (Exists())
            {
                return false;
            }
            catch (System.Exception ex) when (ex is System.IO.IOException || ex is System.UnauthorizedAccessException)
            {
                throw new IOException(Path + ": " + ex.Message);
            }
        }

        /// <summary>Deletes the file or empty folder; true if it was deleted.</summary>
        public bool Delete()
        {
            try
            {
                if (System.IO.File.Exists(Path))
                {
                    System.IO.File.Delete(Path);
                    return true;
                }
                if (Directory.Exists(Path) && Directory.GetFileSystemEntries(Path).Length == 0)
                {
                    Directory.Delete(Path);
                    return true;
                }
                return false;
            }
            catch (System.Exception)
            {
                return false;
            }
        }

        public override string ToString()
        {
            return Path;
        }

        private static string Normalize(string path)
        {
            if (path == null)
            {
                throw new System.NullReferenceException("path is null");
            }
            var result = new StringBuilder(path.Length);
            foreach (var c in path)
            {
                if (c == '/' && result.Length > 0 && result[result.Length - 1] == '/')
                {
                    continue;
                }
                result.Append(c);
            }
            if (result.Length > 1 && result[result.Length - 1] == '/')
            {
                result.Length--;
            }
            return result.ToString();
        }
    }
}
