/*
 * Applies the user's language preference as the app culture. SetUserCulture reads it from
 * Shared.Instance.User, stores it under "LoggedInUserLanguage" in the application properties and
 * passes the parsed culture to SwitchLanguages, which sets both the resource culture and the
 * default thread culture.
 */
using System.Collections.Generic;
using System.Globalization;
using ELBEREN.Models;
using Xamarin.Forms;

namespace ELBEREN.Utilities
{
    public class Translator
    {
        public static void SwitchLanguages(CultureInfo newCulture)
        {
            Resources.Language.Culture = newCulture;
            // Also makes newCulture the default for threads in the app domain that have not set a
            // culture of their own.
            CultureInfo.DefaultThreadCurrentCulture = newCulture;
        }
        
        public static void SetUserCulture()
        {
            // A blank preference leaves the culture unchanged. An unknown code makes the
            // CultureInfo constructor throw before anything is stored.
            if (!string.IsNullOrWhiteSpace(Shared.Instance.User.LanguagePreference))
            {
                CultureInfo cultureInfo = new CultureInfo(Shared.Instance.User.LanguagePreference);
                
                Application.Current.Properties["LoggedInUserLanguage"] = Shared.Instance.User.LanguagePreference;
                
                SwitchLanguages(cultureInfo);
            }
        }
        
        /// <summary>
        /// There is no blank check here, and each access builds a new CultureInfo.
        /// </summary>
        public static CultureInfo GetCurrentCulture => new CultureInfo(Shared.Instance.User.LanguagePreference);
        
        public static string GetCurrentLocale => Shared.Instance.User.LanguagePreference;
        
        public static IDictionary<string,string> GetLanguages()
        {
            var languages = new Dictionary<string, string>();
            
            // Keys must stay distinct because Add throws on a duplicate. Values may repeat:
            // "fr-ca" and "fr-fr" both map to "fr".
            languages.Add("en-gb", "en");
            languages.Add("en-us", "en-us");
            languages.Add("fr-ca", "fr");
            languages.Add("fr-fr", "fr");
            languages.Add("es-es", "es");
            languages.Add("pl-pl", "pl");
            languages.Add("de-de", "de-de");
            languages.Add("de-at", "de-at");
            languages.Add("de-ch", "de-ch");
            languages.Add("it-it", "it-it");
            languages.Add("it-ch", "it-ch");

            return languages;
        }
    }
}
