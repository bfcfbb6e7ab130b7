// Replaces FFImageLoading's "resource://" image source: a resource embedded in one of the loaded
// assemblies, found by its full manifest name.
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace FFImageLoading.Forms
{
    public class EmbeddedResourceImageSource : StreamImageSource
    {
        public EmbeddedResourceImageSource(string resourceName)
        {
            ResourceName = resourceName;
            Stream = token => Task.FromResult(Open(resourceName));
        }

        public string ResourceName { get; }

        private static Stream Open(string resourceName)
        {
            var assembly = AppDomain.CurrentDomain.GetAssemblies()
                .FirstOrDefault(a => !a.IsDynamic && a.GetManifestResourceNames().Contains(resourceName));
            return assembly?.GetManifestResourceStream(resourceName);
        }
    }

    /// <summary>Reads an image source from text: "resource://Name" for an embedded resource, else as Forms does.</summary>
    public class ImageSourceConverter : TypeConverter
    {
        public override object ConvertFromInvariantString(string value)
        {
            if (value == null)
                return null;
            if (value.StartsWith("resource://", StringComparison.Ordinal))
                return new EmbeddedResourceImageSource(value.Substring("resource://".Length));
            return new Xamarin.Forms.ImageSourceConverter().ConvertFromInvariantString(value);
        }
    }
}
