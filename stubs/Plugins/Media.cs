// Stands in for Plugin.Media. The camera and photo library are a device's: this one has a camera
// that the scanner uses, but a photo taken always comes back cancelled (null); a photo picked is the
// newest file in the device's picture folder (Pictures in the app's storage folder, ELBEREN_HOME or
// ELBEREN under the local application data), cancelled when that holds none.
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;

namespace Plugin.Media.Abstractions
{
    public enum PhotoSize
    {
        Small,
        Medium,
        Large,
        Full,
        Custom,
        MaxWidthHeight
    }

    public class StoreCameraMediaOptions
    {
        public PhotoSize PhotoSize { get; set; }

        public int CustomPhotoSize { get; set; }

        public string Directory { get; set; }

        public string Name { get; set; }
    }

    public class MediaFile
    {
        private readonly Func<Stream> streamGetter;

        public MediaFile(string path, Func<Stream> streamGetter)
        {
            Path = path;
            this.streamGetter = streamGetter;
        }

        public string Path { get; }

        public Stream GetStream() => streamGetter();
    }

    public interface IMedia
    {
        bool IsCameraAvailable { get; }

        bool IsTakePhotoSupported { get; }

        bool IsPickPhotoSupported { get; }

        Task<bool> Initialize();

        Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options);

        Task<MediaFile> PickPhotoAsync();
    }
}

namespace Plugin.Media
{
    public static class CrossMedia
    {
        public static IMedia Current { get; } = new CancelledMedia();

        private class CancelledMedia : IMedia
        {
            public bool IsCameraAvailable => true;

            public bool IsTakePhotoSupported => true;

            public bool IsPickPhotoSupported => true;

            public Task<bool> Initialize() => Task.FromResult(true);

            public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options) => Task.FromResult<MediaFile>(null);

            public Task<MediaFile> PickPhotoAsync()
            {
                var home = Environment.GetEnvironmentVariable("ELBEREN_HOME");
                var pictures = new DirectoryInfo(Path.Combine(string.IsNullOrEmpty(home)
                    ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "ELBEREN") : home, "Pictures"));
                var newest = pictures.Exists ? pictures.GetFiles().OrderByDescending(f => f.LastWriteTimeUtc).FirstOrDefault() : null;
                return Task.FromResult(newest == null ? null : new MediaFile(newest.FullName, () => File.OpenRead(newest.FullName)));
            }
        }
    }
}
