/*
 * Builds the resource details page in code, binding its labels, images and buttons to view-model
 * properties by name; the button area starts hidden.
 */
namespace ELBEREN.Views {
    using FFImageLoading.Svg.Forms;
    using ELBEREN.Behaviors;
    using ELBEREN.CustomRenderers;
    using ELBEREN.Utilities;
    using Xamarin.Forms;

    public partial class ResourceDetails : ContentPage {
        private ResourceDetails resourceDetails;
        /// <summary>
        /// Its width is bound into the marquee behavior along with the page width.
        /// </summary>
        private Frame flipFrame;
        private Label BookingDate, StartTimeUpdated, StartEndTimeHifen, EndTimeUpdated, feature;
        private StackLayout marqueeResourceName, capacityLayout, buttonLayout;
        private SvgCachedImage location, capacity;
        private Button btnAttendees, btnService, btnContinue;

        /// <summary>
        /// The root grid splits rows 30:70, and the header's -50 top margin pulls it up over the
        /// image.
        /// </summary>
        private void InitializeComponent() {
            resourceDetails = this;

            var labelStyle = new Style(typeof(Label));
            labelStyle.Setters.Add(new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold });
            labelStyle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = Device.GetNamedSize(NamedSize.Small, typeof(Label)) });
            labelStyle.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = Color.FromHex("#F26D27") });

            var imagePathConverter = new ImagePathConverter();
            Resources = new ResourceDictionary();
            Resources.Add(labelStyle);
            Resources.Add("IntervalBgColor", Color.FromRgb(2, 12, 48));
            Resources.Add("imagePathConverter", imagePathConverter);
            Resources.Add("timeSpanConverter", new TimeSpanToTimeStringConverter());
            Resources.Add("boolConverter", new BooleanNotConverter());

            var appResources = Application.Current.Resources;
            var lightBackgroundColor = (Color)appResources["LightBackgroundColor"];
            var subHeaderTextColor = (Color)appResources["SubHeaderButtonTextColour"];
            var primaryButtonStyle = (Style)appResources["PrimaryButtonStyle"];
            var smallFontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));

            this.SetBinding(Page.TitleProperty, "ResourceDetailsTitleText");
            BackgroundColor = lightBackgroundColor;

            // Header picture
            var resourceImage = new SvgCachedImage {
                Aspect = Aspect.Fill,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                CacheType = FFImageLoading.Cache.CacheType.None
            };
            resourceImage.SetBinding(SvgCachedImage.SourceProperty, new Binding("ImageFileUrl", converter: imagePathConverter, converterParameter: "Resource"));
            var imageGrid = new Grid();
            Grid.SetRow(imageGrid, 0);
            Grid.SetColumn(imageGrid, 0);
            imageGrid.Children.Add(resourceImage);

            // Booking date and time
            flipFrame = new Frame {
                Margin = new Thickness(0, -25, 2, 0),
                Padding = new Thickness(5, 10, 5, 10),
                BackgroundColor = (Color)appResources["SubHeaderDateTimeBGColor"],
                CornerRadius = 5,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand
            };
            Grid.SetRow(flipFrame, 0);
            Grid.SetRowSpan(flipFrame, 2);
            Grid.SetColumn(flipFrame, 1);

            var bookingTimeLayout = new StackLayout {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                MinimumWidthRequest = 150,
                Orientation = StackOrientation.Vertical,
                Spacing = 3
            };
            BookingDate = new Label {
                FontSize = smallFontSize,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                LineBreakMode = LineBreakMode.TailTruncation,
                TextColor = subHeaderTextColor,
                VerticalOptions = LayoutOptions.StartAndExpand
            };
            bookingTimeLayout.Children.Add(BookingDate);

            var timeRangeLayout = new StackLayout {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Orientation = StackOrientation.Horizontal,
                Spacing = 0,
                VerticalOptions = LayoutOptions.EndAndExpand
            };
            StartTimeUpdated = new Label {
                FontAttributes = FontAttributes.None,
                FontSize = smallFontSize,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                LineBreakMode = LineBreakMode.NoWrap,
                TextColor = subHeaderTextColor
            };
            StartTimeUpdated.SetBinding(Label.TextProperty, "StartTimeUpdated");
            timeRangeLayout.Children.Add(StartTimeUpdated);
            StartEndTimeHifen = new Label {
                FontSize = smallFontSize,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Text = " - ",
                TextColor = subHeaderTextColor
            };
            timeRangeLayout.Children.Add(StartEndTimeHifen);
            EndTimeUpdated = new Label {
                FontAttributes = FontAttributes.None,
                FontSize = smallFontSize,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                LineBreakMode = LineBreakMode.NoWrap,
                TextColor = subHeaderTextColor
            };
            EndTimeUpdated.SetBinding(Label.TextProperty, "EndTimeUpdated");
            timeRangeLayout.Children.Add(EndTimeUpdated);
            bookingTimeLayout.Children.Add(timeRangeLayout);
            flipFrame.Content = bookingTimeLayout;

            // Scrolling resource name
            marqueeResourceName = new StackLayout {
                Padding = new Thickness(0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal,
                Spacing = 0
            };
            var marqueeBehavior = new MarqueeBehavior();
            marqueeBehavior.SetBinding(MarqueeBehavior.BookingTimeFrameWidthProperty, new Binding("Width", source: flipFrame));
            marqueeBehavior.SetBinding(MarqueeBehavior.PageWidthProperty, new Binding("Width", source: this));
            marqueeResourceName.Behaviors.Add(marqueeBehavior);

            var resourceNameLabel = new Label {
                FontAttributes = FontAttributes.Bold,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                LineBreakMode = LineBreakMode.TailTruncation,
                TextColor = subHeaderTextColor
            };
            resourceNameLabel.SetBinding(Label.TextProperty, "ResourceName");
            marqueeResourceName.Children.Add(resourceNameLabel);

            var nameScrollView = new CustomScrollView {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalScrollBarVisibility = ScrollBarVisibility.Never,
                IsEnabled = Device.RuntimePlatform != Device.Android,
                Orientation = ScrollOrientation.Horizontal,
                Content = marqueeResourceName
            };
            Grid.SetRow(nameScrollView, 0);
            Grid.SetColumn(nameScrollView, 0);

            // Address and capacity
            var detailsLayout = new StackLayout {
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(detailsLayout, 1);
            Grid.SetColumn(detailsLayout, 0);

            var addressLayout = new StackLayout {
                Padding = new Thickness(0, 5, 0, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal,
                Spacing = 0
            };
            location = new SvgCachedImage {
                Margin = new Thickness(0, 0, 10, 0),
                HeightRequest = 15,
                WidthRequest = 15
            };
            location.SetBinding(SvgCachedImage.ReplaceStringMapProperty, "ReplaceMap");
            location.SetValue(SvgCachedImage.SourceProperty, new FFImageLoading.Forms.ImageSourceConverter().ConvertFromInvariantString("resource://ELBEREN.Resources.Location.svg"));
            addressLayout.Children.Add(location);
            var addressLabel = new SingleLineLabel {
                FontSize = smallFontSize,
                TextColor = subHeaderTextColor
            };
            addressLabel.SetBinding(Label.TextProperty, "ResourceAddress");
            addressLayout.Children.Add(addressLabel);
            detailsLayout.Children.Add(addressLayout);

            capacityLayout = new StackLayout {
                Padding = new Thickness(0, 0, 0, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal,
                Spacing = 0
            };
            capacity = new SvgCachedImage {
                Margin = new Thickness(0, 0, 10, 0),
                HeightRequest = 15,
                WidthRequest = 15
            };
            capacity.SetBinding(SvgCachedImage.ReplaceStringMapProperty, "ReplaceMap");
            capacity.SetValue(SvgCachedImage.SourceProperty, new FFImageLoading.Forms.ImageSourceConverter().ConvertFromInvariantString("resource://ELBEREN.Resources.Capacity.svg"));
            capacityLayout.Children.Add(capacity);
            var capacityLabel = new SingleLineLabel {
                FontSize = smallFontSize,
                TextColor = subHeaderTextColor
            };
            capacityLabel.SetBinding(Label.TextProperty, "CapacityText");
            capacityLayout.Children.Add(capacityLabel);
            detailsLayout.Children.Add(capacityLayout);

            var headerGrid = new Grid {
                ColumnDefinitions = {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Auto }
                },
                HorizontalOptions = LayoutOptions.FillAndExpand,
                RowDefinitions = {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                },
                VerticalOptions = LayoutOptions.Center
            };
            headerGrid.Children.Add(nameScrollView);
            headerGrid.Children.Add(flipFrame);
            headerGrid.Children.Add(detailsLayout);

            var headerLayout = new StackLayout {
                Margin = new Thickness(3, -50, 3, 10),
                Padding = new Thickness(10, 10, 0, 10),
                BackgroundColor = (Color)appResources["SubHeaderBGColor"],
                Orientation = StackOrientation.Vertical,
                Spacing = 4
            };
            headerLayout.Children.Add(headerGrid);

            // Description and features
            var authLabel = new Label {
                Margin = new Thickness(5),
                FontSize = smallFontSize,
                TextColor = Color.DarkRed
            };
            authLabel.SetBinding(VisualElement.IsVisibleProperty, "IsRequireAuth");
            authLabel.SetBinding(Label.TextProperty, "ResourceReqAuthText");

            var overviewLayout = new StackLayout {
                Margin = new Thickness(5),
                Orientation = StackOrientation.Vertical,
                Spacing = 5
            };
            var overviewLabel = new Label();
            overviewLabel.SetBinding(Label.TextProperty, "OverviewText");
            overviewLayout.Children.Add(overviewLabel);
            var descriptionLayout = new StackLayout {
                MinimumHeightRequest = 500,
                Orientation = StackOrientation.Vertical
            };
            var descriptionLabel = new Label {
                FontSize = smallFontSize,
                Style = (Style)appResources["RegularLabel"],
                TextColor = Color.Black
            };
            descriptionLabel.SetBinding(Label.TextProperty, "ResourceDescription");
            descriptionLayout.Children.Add(descriptionLabel);
            overviewLayout.Children.Add(descriptionLayout);

            var featureLayout = new StackLayout {
                Margin = new Thickness(5),
                Orientation = StackOrientation.Vertical,
                Spacing = 5
            };
            feature = new Label();
            feature.SetBinding(Label.TextProperty, "FeaturesText");
            featureLayout.Children.Add(feature);
            var featureIconsLayout = new StackLayout();
            featureIconsLayout.SetBinding(BindableObject.BindingContextProperty, "FeatureIcons");
            featureIconsLayout.BindingContextChanged += StackLayout_BindingContextChanged;
            featureIconsLayout.Orientation = StackOrientation.Vertical;
            featureIconsLayout.VerticalOptions = LayoutOptions.EndAndExpand;
            featureLayout.Children.Add(featureIconsLayout);

            // Buttons
            var detailLoader = new ActivityIndicator {
                BackgroundColor = lightBackgroundColor,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Scale = 1,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(detailLoader, 0);
            detailLoader.SetBinding(ActivityIndicator.IsRunningProperty, "IsLoaderVisibleinDetail");
            detailLoader.SetBinding(VisualElement.IsVisibleProperty, "IsLoaderVisibleinDetail");

            btnAttendees = new Button {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Style = primaryButtonStyle,
                VerticalOptions = LayoutOptions.EndAndExpand
            };
            btnAttendees.SetBinding(Button.TextProperty, "AttendeesText");
            btnService = new Button {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                IsVisible = false,
                Style = primaryButtonStyle,
                VerticalOptions = LayoutOptions.EndAndExpand
            };
            btnService.SetBinding(Button.TextProperty, "AddServicesText");
            btnContinue = new Button {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Style = primaryButtonStyle,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            btnContinue.SetBinding(Button.TextProperty, "ContinueText");

            var buttonStack = new StackLayout();
            Grid.SetRow(buttonStack, 0);
            Grid.SetColumn(buttonStack, 0);
            buttonStack.Children.Add(btnAttendees);
            buttonStack.Children.Add(btnService);
            buttonStack.Children.Add(btnContinue);

            var buttonGrid = new Grid {
                ColumnDefinitions = { new ColumnDefinition() },
                RowDefinitions = { new RowDefinition() }
            };
            buttonGrid.Children.Add(detailLoader);
            buttonGrid.Children.Add(buttonStack);

            buttonLayout = new StackLayout {
                Margin = new Thickness(5, 5, 10, 0),
                IsVisible = false,
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.EndAndExpand
            };
            buttonLayout.Children.Add(buttonGrid);

            var contentLayout = new StackLayout {
                Orientation = StackOrientation.Vertical
            };
            contentLayout.Children.Add(authLabel);
            contentLayout.Children.Add(overviewLayout);
            contentLayout.Children.Add(featureLayout);
            contentLayout.Children.Add(buttonLayout);

            var contentScrollView = new ScrollView {
                Content = contentLayout
            };

            var mainLayout = new StackLayout {
                Margin = new Thickness(5),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Vertical,
                Spacing = 5,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(mainLayout, 1);
            Grid.SetColumn(mainLayout, 0);
            mainLayout.Children.Add(headerLayout);
            mainLayout.Children.Add(contentScrollView);

            var pageLoader = new ActivityIndicator();
            Grid.SetRow(pageLoader, 1);
            Grid.SetColumn(pageLoader, 0);

            var rootGrid = new Grid {
                ColumnDefinitions = { new ColumnDefinition() },
                RowDefinitions = {
                    new RowDefinition { Height = new GridLength(30, GridUnitType.Star) },
                    new RowDefinition { Height = new GridLength(70, GridUnitType.Star) }
                }
            };
            rootGrid.Children.Add(imageGrid);
            rootGrid.Children.Add(mainLayout);
            rootGrid.Children.Add(pageLoader);

            Content = rootGrid;
        }
    }
}
