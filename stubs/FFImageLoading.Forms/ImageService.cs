// Replaces FFImageLoading's ImageService and cache: the bytes of loaded images are kept in memory,
// keyed by their source, until the cache is invalidated.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using FFImageLoading.Cache;
using FFImageLoading.Forms;
using Xamarin.Forms;

namespace FFImageLoading.Cache
{
    public enum CacheType
    {
        All,
        None
    }
}

namespace FFImageLoading
{
    public class ImageService
    {
        private static readonly HttpClient http = new HttpClient();
        private readonly ConcurrentDictionary<string, byte[]> memory = new ConcurrentDictionary<string, byte[]>();

        public static ImageService Instance { get; } = new ImageService();

        public Task InvalidateCacheAsync(CacheType cacheType)
        {
            if (cacheType != CacheType.None)
                memory.Clear();
            return Task.CompletedTask;
        }

        /// <summary>
        /// The bytes of an image source: an embedded resource, a file on disk, a web address or a
        /// stream. Null for a source that only the platform resolves (an app image named by file).
        /// </summary>
        internal async Task<byte[]> LoadAsync(ImageSource source, bool useCache)
        {
            string key = null;
            Func<Task<Stream>> open = null;
            switch (source)
            {
                case EmbeddedResourceImageSource resource:
                    key = "resource://" + resource.ResourceName;
                    open = () => resource.Stream(CancellationToken.None);
                    break;
                case StreamImageSource stream:
                    open = () => stream.Stream(CancellationToken.None);
                    break;
                case UriImageSource uri when uri.Uri.Scheme == "resource":
                    // A bound "resource://Name" string arrives as a Uri, whose host is lower-cased.
                    var name = uri.Uri.OriginalString.Substring("resource://".Length);
                    return await LoadAsync(new EmbeddedResourceImageSource(name), useCache);
                case UriImageSource uri:
                    key = uri.Uri.AbsoluteUri;
                    open = () => http.GetStreamAsync(uri.Uri);
                    break;
                case FileImageSource file when File.Exists(file.File):
                    key = Path.GetFullPath(file.File);
                    open = () => Task.FromResult<Stream>(File.OpenRead(file.File));
                    break;
                default:
                    return null;
            }
            if (useCache && key != null && memory.TryGetValue(key, out var cached))
                return cached;
            using (var stream = await open())
            {
                if (stream == null)
                    return null;
                var bytes = new MemoryStream();
                await stream.CopyToAsync(bytes);
                var data = bytes.ToArray();
                if (useCache && key != null)
                    memory[key] = data;
                return data;
            }
        }
    }
}
