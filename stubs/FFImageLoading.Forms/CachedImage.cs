// Replaces FFImageLoading's CachedImage: a Forms Image whose source is loaded through the
// ImageService cache and handed to the Image as bytes, after an optional transformation
// (SvgCachedImage swaps SVG text there).
using System;
using System.IO;
using System.Threading;
using FFImageLoading.Cache;
using Xamarin.Forms;

namespace FFImageLoading.Forms
{
    public class CachedImage : Image
    {
        public static new readonly BindableProperty SourceProperty = BindableProperty.Create(
            nameof(Source), typeof(ImageSource), typeof(CachedImage), null,
            propertyChanged: (bindable, oldValue, newValue) => ((CachedImage)bindable).Reload());

        public static readonly BindableProperty DownsampleWidthProperty = BindableProperty.Create(
            nameof(DownsampleWidth), typeof(double), typeof(CachedImage), 0d);

        public static readonly BindableProperty DownsampleHeightProperty = BindableProperty.Create(
            nameof(DownsampleHeight), typeof(double), typeof(CachedImage), 0d);

        private int loads;

        [TypeConverter(typeof(ImageSourceConverter))]
        public new ImageSource Source
        {
            get => (ImageSource)GetValue(SourceProperty);
            set => SetValue(SourceProperty, value);
        }

        public double DownsampleWidth
        {
            get => (double)GetValue(DownsampleWidthProperty);
            set => SetValue(DownsampleWidthProperty, value);
        }

        public double DownsampleHeight
        {
            get => (double)GetValue(DownsampleHeightProperty);
            set => SetValue(DownsampleHeightProperty, value);
        }

        /// <summary>Null uses the cache; CacheType.None loads the source afresh each time.</summary>
        public CacheType? CacheType { get; set; }

        /// <summary>Changes the loaded bytes before they are shown; none by default.</summary>
        protected virtual byte[] Transform(byte[] data) => data;

        /// <summary>Loads the current source again; the last load started is the one shown.</summary>
        protected async void Reload()
        {
            var load = Interlocked.Increment(ref loads);
            var source = Source;
            ImageSource shown = source;
            try
            {
                var data = source == null ? null : await ImageService.Instance.LoadAsync(source, CacheType != Cache.CacheType.None);
                if (data != null)
                {
                    data = Transform(data);
                    shown = ImageSource.FromStream(() => new MemoryStream(data));
                }
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("CachedImage: " + source + ": " + ex.Message);
                shown = null;
            }
            if (load == loads)
                base.Source = shown;
        }
    }
}
