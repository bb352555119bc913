// Stand-in for Plugin.Media's CrossMedia: the camera and the gallery of the stand-in device.
// Taking or picking a photo asks the device for a file (DeviceHub.RequestFile); the file handed
// in is copied where the plug-in would leave its photo, so the app may delete it afterwards.
using System;
using System.IO;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;
using StandIn;

namespace Plugin.Media
{
    public static class CrossMedia
    {
        public static IMedia Current { get; } = new DeviceMedia();
    }

    internal sealed class DeviceMedia : IMedia
    {
        public bool IsCameraAvailable => true;

        public bool IsTakePhotoSupported => true;

        public Task<bool> Initialize()
        {
            return Task.FromResult(true);
        }

        /// <summary>The photo lands in Pictures/{Directory}/{Name} of the app's external folder;
        /// an existing name gets a _1, _2, ... suffix.</summary>
        public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options)
        {
            var name = string.IsNullOrEmpty(options?.Name) ? "IMG_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".jpg" : options.Name;
            var folder = Path.Combine(DeviceHub.AppExternalFilesDir, "Pictures", options?.Directory ?? string.Empty);
            return Ask("camera: take a photo (" + name + ")", folder, name);
        }

        /// <summary>The picked photo is copied into the app's cache folder.</summary>
        public Task<MediaFile> PickPhotoAsync(PickMediaOptions options)
        {
            return Ask("gallery: pick a photo", Path.Combine(DeviceHub.CacheDir, "media"), null);
        }

        private static Task<MediaFile> Ask(string what, string folder, string name)
        {
            var result = new TaskCompletionSource<MediaFile>(TaskCreationOptions.RunContinuationsAsynchronously);
            DeviceHub.RequestFile(what, path =>
            {
                try
                {
                    if (path == null)
                    {
                        result.TrySetResult(null);
                        return;
                    }
                    Directory.CreateDirectory(folder);
                    var target = FreeName(folder, name ?? Path.GetFileName(path));
                    File.Copy(path, target);
                    result.TrySetResult(new MediaFile(target));
                }
                catch (Exception ex)
                {
                    result.TrySetException(ex);
                }
            });
            return result.Task;
        }

        private static string FreeName(string folder, string name)
        {
            var target = Path.Combine(folder, name);
            for (var i = 1; File.Exists(target); i++)
            {
                target = Path.Combine(folder, Path.GetFileNameWithoutExtension(name) + "_" + i + Path.GetExtension(name));
            }
            return target;
        }
    }
}
