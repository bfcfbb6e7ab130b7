/*
 * Builds one list cell for an available resource: a favourite icon, a column with name, address
 * and feature icons, and a book button, nested in stacked layouts inside a white frame. Every
 * binding except the button's command resolves against the row's own item, so the cell shows
 * whatever item the list assigns to it. The button reaches back to the page's binding context for
 * its command. FindStyle supplies named styles, trying the page's resources before the
 * application's.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using FFImageLoading.Forms;
using FFImageLoading.Svg.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ELBEREN.Views
{
    public partial class AvailableResource : ContentPage
    {
        ViewCell CreateAvailableResourceCell()
        {
            var deskFavicon = new SvgCachedImage
            {
                StyleId = "DeskFavicon",
                Margin = new Thickness(0, 5, -10, 0),
                HeightRequest = 20,
                WidthRequest = 20,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Start
            };
            // Binds the SVG's string replacement map to the item, so each row can alter the shared
            // SVG before it is drawn.
            deskFavicon.SetBinding(SvgCachedImage.ReplaceStringMapProperty, "ReplaceMap");
            deskFavicon.SetBinding(CachedImage.SourceProperty, "FavouriteIcon");
            deskFavicon.SetBinding(VisualElement.IsVisibleProperty, "IsFavouriteIconVisible");

            var nameLabel = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand,
                LineBreakMode = LineBreakMode.TailTruncation,
                FontAttributes = Device.RuntimePlatform == Device.iOS ? FontAttributes.Bold : FontAttributes.None
            };
            nameLabel.SetBinding(Label.TextProperty, "ResourceName");

            var addressLabel = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                LineBreakMode = LineBreakMode.TailTruncation,
                Style = FindStyle("RegularLabel")
            };
            addressLabel.SetBinding(Label.TextProperty, "ResourceAddress");

            var featureIcons = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.EndAndExpand
            };
            // The layout's context becomes the item's FeatureIcons value, so the handler below
            // runs whenever a row receives a new item.
            featureIcons.SetBinding(BindableObject.BindingContextProperty, "FeatureIcons");
            featureIcons.BindingContextChanged += StackLayout_BindingContextChanged;

            var details = new StackLayout
            {
                Padding = new Thickness(10, 3, 3, 3),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Vertical,
                Spacing = 5
            };
            details.Children.Add(nameLabel);
            details.Children.Add(addressLabel);
            details.Children.Add(featureIcons);

            var deskBtn = new Button
            {
                StyleId = "DeskBtn",
                HorizontalOptions = LayoutOptions.EndAndExpand,
                IsEnabled = true,
                Style = FindStyle("PrimaryButtonStyle"),
                WidthRequest = 80
            };
            // The source is the page, so the path reads the page's own binding context rather than
            // the row's item.
            deskBtn.SetBinding(Button.CommandProperty, new Binding("BindingContext.DeskBookCommand", source: this));
            // The path "." passes the row's whole item to the command, which tells it which
            // resource to book.
            deskBtn.SetBinding(Button.CommandParameterProperty, ".");
            deskBtn.SetBinding(Button.TextProperty, "BookText");

            var deskBook = new StackLayout
            {
                StyleId = "DeskBook1",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal,
                Spacing = 12
            };
            deskBook.Children.Add(deskFavicon);
            deskBook.Children.Add(details);
            deskBook.Children.Add(deskBtn);

            var row = new StackLayout
            {
                Orientation = StackOrientation.Horizontal
            };
            row.Children.Add(deskBook);

            var frame = new Frame
            {
                Margin = new Thickness(5, 2, 5, 5),
                Padding = new Thickness(3),
                BackgroundColor = Color.White,
                CornerRadius = 5,
                HasShadow = false,
                Content = row
            };

            // Each call builds new controls, so no two cells share a view instance.
            return new ViewCell { View = frame };
        }

        Style FindStyle(string key)
        {
            // A key found in the page's resources takes precedence over one with the same name in
            // the application's.
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return (Style)value;
            }
            // If the key is absent here too, the dictionary indexer throws, and a value that is
            // not a Style makes the cast throw.
            return (Style)Application.Current.Resources[key];
        }
    }
}
