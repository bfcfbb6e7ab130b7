/*
 * Builds the list row that shows one resource, entirely in code. The result is a ViewCell holding
 * a white rounded Frame, and inside it a horizontal row: picture, favourite icon, a column with
 * name, address and feature icons, then a right arrow. Every element except the arrow's image
 * source binds to properties of the row's binding context. The image converter and the address
 * style are looked up through FindResource.
 */
using FFImageLoading.Forms;
using FFImageLoading.Svg.Forms;
using ELBEREN.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ELBEREN.Views
{
    public partial class AvailableResource : ContentPage
    {
        /// <summary>
        /// Builds a fresh cell on each call. The bindings are relative paths, so the data comes
        /// from whatever item is set as the cell's BindingContext.
        /// </summary>
        private ViewCell CreateResourceCell()
        {
            var resourceImage = new SvgCachedImage
            {
                Aspect = Aspect.Fill,
                HeightRequest = 80d,
                WidthRequest = 100d
            };
            // If "imagePathConverter" is not found, the cast yields null and the binding has no
            // converter. Otherwise the converter turns ImageFileUrl into the source and receives
            // "Resource" as its parameter.
            resourceImage.SetBinding(CachedImage.SourceProperty,
                new Binding("ImageFileUrl",
                    converter: (IValueConverter)FindResource("imagePathConverter"),
                    converterParameter: "Resource"));

            // The negative right margin of -10 pulls the details column closer, partly offsetting
            // the row's 12-unit spacing.
            var roomFavicon = new SvgCachedImage
            {
                StyleId = "RoomFavicon",
                Margin = new Thickness(0d, 5d, -10d, 0d),
                HeightRequest = 20d,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Start,
                WidthRequest = 20d
            };
            // Applies the item's ReplaceMap as string substitutions on the SVG text before it
            // renders. The arrow at 86 uses the same map.
            roomFavicon.SetBinding(SvgCachedImage.ReplaceStringMapProperty, new Binding("ReplaceMap"));
            roomFavicon.SetBinding(CachedImage.SourceProperty, new Binding("FavouriteIcon"));
            roomFavicon.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsFavouriteIconVisible"));

            // The name is bold on iOS only and plain on other platforms.
            var nameLabel = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                HorizontalOptions = LayoutOptions.StartAndExpand,
                LineBreakMode = LineBreakMode.TailTruncation,
                VerticalOptions = LayoutOptions.StartAndExpand,
                FontAttributes = Device.RuntimePlatform == Device.iOS ? FontAttributes.Bold : FontAttributes.None
            };
            nameLabel.SetBinding(Label.TextProperty, new Binding("ResourceName"));

            // If "RegularLabel" is found in neither dictionary, Style is set to null.
            var addressLabel = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
                HorizontalOptions = LayoutOptions.StartAndExpand,
                LineBreakMode = LineBreakMode.TailTruncation,
                Style = (Style)FindResource("RegularLabel"),
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            addressLabel.SetBinding(Label.TextProperty, new Binding("ResourceAddress"));

            var featureIcons = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.EndAndExpand
            };
            // The layout's own BindingContext becomes the item's FeatureIcons value rather than
            // the row item. The handler subscribed next runs each time that value changes. This
            // layout declares no children of its own.
            featureIcons.SetBinding(BindableObject.BindingContextProperty, new Binding("FeatureIcons"));
            featureIcons.BindingContextChanged += StackLayout_BindingContextChanged;

            var detailsLayout = new StackLayout
            {
                Padding = new Thickness(10d, 3d, 3d, 3d),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Vertical,
                Spacing = 5d
            };
            detailsLayout.Children.Add(nameLabel);
            detailsLayout.Children.Add(addressLabel);
            detailsLayout.Children.Add(featureIcons);

            // The arrow's source is a fixed embedded SVG, converted from its string form once for
            // each cell.
            var imgRightarrow = new SvgCachedImage
            {
                StyleId = "imgRightarrow",
                HeightRequest = 28d,
                WidthRequest = 28d,
                HorizontalOptions = LayoutOptions.End,
                Source = (ImageSource)new FFImageLoading.Forms.ImageSourceConverter().ConvertFromInvariantString("resource://ELBEREN.Resources.Rightarrow.svg"),
                VerticalOptions = LayoutOptions.Center
            };
            imgRightarrow.SetBinding(SvgCachedImage.ReplaceStringMapProperty, new Binding("ReplaceMap"));

            var contentLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal,
                Spacing = 12d
            };
            contentLayout.Children.Add(resourceImage);
            contentLayout.Children.Add(roomFavicon);
            contentLayout.Children.Add(detailsLayout);
            contentLayout.Children.Add(imgRightarrow);

            var outerLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal
            };
            outerLayout.Children.Add(contentLayout);

            var frame = new Frame
            {
                Margin = new Thickness(5d, 2d, 5d, 5d),
                Padding = new Thickness(3d),
                BackgroundColor = Color.White,
                CornerRadius = 5f,
                HasShadow = false,
                Content = outerLayout
            };

            return new ViewCell
            {
                View = frame
            };
        }

        /// <summary>
        /// Searches the page's dictionary first, so a page key hides an application key with the
        /// same name. Returns null when neither dictionary has the key. The lookup happens when the
        /// cell is built, so the resource must already exist by then.
        /// </summary>
        private object FindResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            return null;
        }
    }
}
