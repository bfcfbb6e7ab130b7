using System;
using System.Globalization;
using System.Reflection;
using System.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ELBEREN.Utilities
{
    /// <summary>
    /// Class name:Translate
    /// Purpose: To Translate Current Language
    /// </summary>
    [ContentProperty("Text")]
    public class Translate : IMarkupExtension
    {
        /// <summary>
        /// Base name of the resource file; it must match the namespace and file name of the
        /// embedded Language resources.
        /// </summary>
        const string ResourceId = "ELBEREN.Resources.Language";

        public string Text { get; set; }

        /// <summary>
        /// Purpose: To Translate Markup with my text
        /// </summary>
        /// <param name="serviceProvider"></param>
        /// <returns></returns>
        public object ProvideValue(IServiceProvider serviceProvider)
        {
            // A null Text gives null; an unknown key also gives null from GetString.
            if (Text == null)
            {
                return null;
            }

            // A new ResourceManager is built on every call.
            ResourceManager resManager = new ResourceManager(ResourceId,
                typeof(Translate).GetTypeInfo().Assembly);
            // Reads the culture name from the "LoggedInUserLanguage" property that
            // Translator.SetUserCulture writes; if that key is missing the lookup throws, and an
            // unknown culture name also throws.
            var translation = resManager.GetString(Text,
                new CultureInfo((Application.Current.Properties["LoggedInUserLanguage"] as string)));
            return translation;
        }
    }
}
