// Stand-in for Plugin.FilePicker.Abstractions: the picker interface and the picked file.
using System.Threading.Tasks;

namespace Plugin.FilePicker.Abstractions
{
    public interface IFilePicker
    {
        Task<FileData> PickFile();
    }

    /// <summary>
    /// This stub holds the file's bytes directly; the plug-in's FileData also offers GetStream.
    /// </summary>
    public class FileData
    {
        public FileData(string filePath, string fileName, byte[] dataArray)
        {
            FilePath = filePath;
            FileName = fileName;
            DataArray = dataArray;
        }

        public string FilePath { get; }

        public string FileName { get; }

        public byte[] DataArray { get; }
    }
}
