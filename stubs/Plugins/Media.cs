// Stands in for Plugin.Media. The camera and photo library are a device's: this one has a camera
// that the scanner uses, but a photo taken or picked always comes back cancelled (null).
using System;
using System.IO;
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

            public Task<MediaFile> PickPhotoAsync() => Task.FromResult<MediaFile>(null);
        }
    }
}
