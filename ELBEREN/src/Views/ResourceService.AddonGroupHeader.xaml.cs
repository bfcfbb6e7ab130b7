/*
 * Builds the row template for an addon list, with styles looked up first in the page's own
 * resources and then in the application's.
 */
using FFImageLoading.Svg.Forms;
using ELBEREN.Common;
using ELBEREN.CustomRenderers;
using ELBEREN.Utilities;
using Unity;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ELBEREN.Views
{
    public partial class ResourceService : ContentPage
    {
        private DataTemplate CreateAddonItemTemplate()
        {
            // The factory runs for each cell created, so every row gets its own labels bound to
            // that row's item.
            return new DataTemplate(() =>
            {
                var layout = new StackLayout
                {
                    Padding = new Thickness(5, 5, 5, 0),
                    Orientation = StackOrientation.Horizontal
                };

                var subCategoryLabel = new Label { Style = FindStyle("CategoryLabel") };
                subCategoryLabel.SetBinding(Label.TextProperty, new Binding("SubCategory"));
                layout.Children.Add(subCategoryLabel);

                var categoryLabel = new Label { Style = FindStyle("CategoryLabel") };
                // The category follows the sub-category in brackets, so a Category of "Audio"
                // shows as " [ Audio ]".
                categoryLabel.SetBinding(Label.TextProperty, new Binding("Category", stringFormat: " [ {0} ]"));
                layout.Children.Add(categoryLabel);

                layout.Children.Add(new BoxView());

                return new ViewCell { View = layout };
            });
        }

        private Style FindStyle(string key)
        {
            // Page resources take priority; a key found in neither dictionary makes the
            // application lookup fail, and a non-Style value fails the cast.
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return (Style)value;
            }

            return (Style)Application.Current.Resources[key];
        }
    }
}
