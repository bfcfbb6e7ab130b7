// Stands in for the platform services that Xamarin.Forms.Platform.Android gives Xamarin.Forms:
// main-thread calls, timers, the animation ticker, named sizes, device facts, system styles and the
// store of Application.Properties (a file in the host's storage folder, so they survive a restart).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    internal sealed class PlatformServices : IPlatformServices
    {
        private static readonly HttpClient http = new HttpClient();

        public bool IsInvokeRequired => !MainLoop.Current.IsCurrent;
        /// <summary>
        /// Always Light in this stub, unlike the Android platform, which follows the device's day
        /// or night setting.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;
        public string RuntimePlatform => Device.Android;

        public void BeginInvokeOnMainThread(Action action) => MainLoop.Current.Post(action);

        public Ticker CreateTicker() => new HostTicker();

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).ToArray();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 12;
                case NamedSize.Medium: return 16;
                case NamedSize.Large: return 20;
                case NamedSize.Body: return 16;
                case NamedSize.Header: return 28;
                case NamedSize.Title: return 24;
                case NamedSize.Subtitle: return 18;
                case NamedSize.Caption: return 12;
                default: return 14;
            }
        }

        /// <summary>
        /// Every name gives Color.Default here, where the Android platform maps its known platform
        /// color names to system colors.
        /// </summary>
        public Color GetNamedColor(string name) => Color.Default;

        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => http.GetStreamAsync(uri, cancellationToken);

        public IIsolatedStorageFile GetUserStoreForApplication() => new Store();

        /// <summary>
        /// Only writes the URI to standard error, where the Android platform starts an activity to
        /// view it.
        /// </summary>
        public void OpenUriAction(Uri uri) => Console.Error.WriteLine("Open URI: " + uri);

        /// <summary>Runs the callback on the main thread after each interval until it returns false.</summary>
        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            void Next() => Task.Delay(interval).ContinueWith(_ => MainLoop.Current.Post(() =>
            {
                if (callback())
                {
                    Next();
                }
            }));
            Next();
        }

        public void QuitApplication() => MainLoop.Current.Quit();

        /// <summary>Nothing is drawn, so every native view asks for the same plain size.</summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) =>
            new SizeRequest(new Size(Math.Min(widthConstraint, 100), Math.Min(heightConstraint, 40)));
    }

    /// <summary>Sends the animation ticks on the main thread, about 60 a second.</summary>
    internal sealed class HostTicker : Ticker
    {
        private Timer timer;
        private int pending;

        protected override void EnableTimer() => timer = new Timer(_ =>
        {
            if (Interlocked.Exchange(ref pending, 1) == 0)
            {
                MainLoop.Current.Post(() =>
                {
                    pending = 0;
                    SendSignals();
                });
            }
        }, null, 16, 16);

        protected override void DisableTimer()
        {
            timer?.Dispose();
            timer = null;
        }
    }

    internal sealed class HostDeviceInfo : DeviceInfo
    {
        /// <summary>
        /// Fixed values of a 1080 by 1920 screen at scale 3, unlike the Android platform, which
        /// reads them from the device's display metrics.
        /// </summary>
        public override Size PixelScreenSize => new Size(1080, 1920);
        public override Size ScaledScreenSize => new Size(360, 640);
        public override double ScalingFactor => 3;
    }

    internal sealed class SystemResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary
        {
            [Device.Styles.TitleStyleKey] = LabelStyle(24),
            [Device.Styles.SubtitleStyleKey] = LabelStyle(18),
            [Device.Styles.BodyStyleKey] = LabelStyle(16),
            [Device.Styles.CaptionStyleKey] = LabelStyle(12),
            [Device.Styles.ListItemTextStyleKey] = LabelStyle(16),
            [Device.Styles.ListItemDetailTextStyleKey] = LabelStyle(14)
        };

        private static Style LabelStyle(double fontSize) => new Style(typeof(Label))
        {
            Setters = { new Setter { Property = Label.FontSizeProperty, Value = fontSize } }
        };
    }

    /// <summary>Keeps Application.Properties in a file of the host's storage folder.</summary>
    internal sealed class PropertyStore : IDeserializer
    {
        private static readonly DataContractSerializer serializer = new DataContractSerializer(typeof(Dictionary<string, object>));
        private static string FilePath => Path.Combine(AndroidHost.Home, "PropertyStore.forms");

        public Task<IDictionary<string, object>> DeserializePropertiesAsync()
        {
            if (!File.Exists(FilePath))
            {
                return Task.FromResult<IDictionary<string, object>>(null);
            }
            using (var stream = File.OpenRead(FilePath))
            {
                return Task.FromResult((IDictionary<string, object>)serializer.ReadObject(stream));
            }
        }

        public Task SerializePropertiesAsync(IDictionary<string, object> properties)
        {
            Directory.CreateDirectory(AndroidHost.Home);
            using (var stream = File.Create(FilePath + ".tmp"))
            {
                serializer.WriteObject(stream, new Dictionary<string, object>(properties));
            }
            File.Move(FilePath + ".tmp", FilePath, true);
            return Task.CompletedTask;
        }
    }

    /// <summary>The app's file store: the host's storage folder.</summary>
    internal sealed class Store : IIsolatedStorageFile
    {
        private static string Full(string path) => Path.Combine(AndroidHost.Home, path);

        public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(Full(path)));

        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));

        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));

        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) =>
            Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
    }
}
