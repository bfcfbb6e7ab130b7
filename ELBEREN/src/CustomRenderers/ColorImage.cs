/*
 * Two image controls each carry a bindable TintColor that defaults to Color.Default. One builds on
 * the standard Image and one on FFImageLoading's CachedImage. The properties only store the
 * colour, and no tinting happens in this code.
 */
using Xamarin.Forms;

namespace ELBEREN.CustomRenderers
{
    public class ColorImage : Image
    {
        public static readonly BindableProperty TintColorProperty = BindableProperty.Create(
            propertyName: "TintColor",
            returnType: typeof(Color),
            declaringType: typeof(ColorImage),
            defaultValue: Color.Default);

        public Color TintColor
        {
            get { return (Color)GetValue(TintColorProperty); }
            set { SetValue(TintColorProperty, value); }
        }
    }
    /// <summary>
    /// Same TintColor property, for the cached image control.
    /// </summary>
    public class ColorFFImage : FFImageLoading.Forms.CachedImage
    {
        public static readonly BindableProperty TintColorProperty = BindableProperty.Create(
            propertyName: "TintColor",
            returnType: typeof(Color),
            declaringType: typeof(ColorImage),
            defaultValue: Color.Default);

        public Color TintColor
        {
            get { return (Color)GetValue(TintColorProperty); }
            set { SetValue(TintColorProperty, value); }
        }
    }
}
