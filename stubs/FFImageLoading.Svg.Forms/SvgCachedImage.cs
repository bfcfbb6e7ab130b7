// Replaces FFImageLoading's SvgCachedImage: a CachedImage whose SVG text has each key of
// ReplaceStringMap replaced by its value (the app swaps colours this way) when the source is loaded.
using System.Collections.Generic;
using System.Text;
using FFImageLoading.Forms;
using Xamarin.Forms;

namespace FFImageLoading.Svg.Forms
{
    public class SvgCachedImage : CachedImage
    {
        public static readonly BindableProperty ReplaceStringMapProperty = BindableProperty.Create(
            nameof(ReplaceStringMap), typeof(Dictionary<string, string>), typeof(SvgCachedImage), null,
            propertyChanged: (bindable, oldValue, newValue) => ((SvgCachedImage)bindable).Reload());

        public Dictionary<string, string> ReplaceStringMap
        {
            get => (Dictionary<string, string>)GetValue(ReplaceStringMapProperty);
            set => SetValue(ReplaceStringMapProperty, value);
        }

        protected override byte[] Transform(byte[] data)
        {
            var map = ReplaceStringMap;
            if (map == null || map.Count == 0)
                return data;
            var text = Encoding.UTF8.GetString(data);
            // Only SVG text is changed; a photo shown through the same control is left as it is.
            if (!text.Contains("<svg"))
                return data;
            foreach (var pair in map)
                text = text.Replace(pair.Key, pair.Value);
            return Encoding.UTF8.GetBytes(text);
        }
    }
}
