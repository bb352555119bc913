// Stand-in for Plugin.FilePicker: picking a file asks the stand-in device for one
// (DeviceHub.RequestFile) and returns its name, path and bytes, or null when cancelled.
using System;
using System.IO;
using System.Threading.Tasks;
using Plugin.FilePicker.Abstractions;
using StandIn;

namespace Plugin.FilePicker
{
    public static class CrossFilePicker
    {
        public static IFilePicker Current { get; } = new DeviceFilePicker();
    }

    internal sealed class DeviceFilePicker : IFilePicker
    {
        public Task<FileData> PickFile()
        {
            var result = new TaskCompletionSource<FileData>(TaskCreationOptions.RunContinuationsAsynchronously);
            DeviceHub.RequestFile("file picker: pick a file", path =>
            {
                try
                {
                    result.TrySetResult(path == null ? null : new FileData(path, Path.GetFileName(path), File.ReadAllBytes(path)));
                }
                catch (Exception ex)
                {
                    result.TrySetException(ex);
                }
            });
            return result.Task;
        }
    }
}
