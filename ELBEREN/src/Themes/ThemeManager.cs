/*
 * Switches the app's theme at run time: ApplyTheme empties the current Application's merged
 * resource dictionaries, then resolves a theme type by name and merges a new instance of it.
 */
using Xamarin.Forms;
using System.Reflection;
using System;

namespace ELBEREN.Themes
{
    /// <summary>
    /// Khởi tạo các Theme cho chương trình
    /// </summary>
    public class ThemeManager
    {
        public static void ApplyTheme(string themeName)
        {
            ClearResources();
            LoadThemeResources(themeName);
        }

        private static void ClearResources()
        {
            Application.Current.Resources.MergedDictionaries.Clear();
        }

        private static void LoadThemeResources(string themeName)
        {
            // With assembly name App and themeName "Dark", this looks up App.Themes.Dark.
            var type = Type.GetType($"{typeof(ThemeManager).GetTypeInfo().Assembly.GetName().Name}.Themes.{themeName}");
            // An unknown name adds nothing, leaving the merged dictionaries empty.
            if (type != null)
            {
                var theme = (ResourceDictionary)Activator.CreateInstance(type);
                Application.Current.Resources.MergedDictionaries.Add(theme);
            }
        }
    }
}
