/*
 * Builds the resource service page in code: a bound header with the resource name, address,
 * capacity and booking times, a grouped add-on list with message and busy overlays, and two bound
 * buttons.
 */
using FFImageLoading.Forms;
using FFImageLoading.Svg.Forms;
using ELBEREN.Behaviors;
using ELBEREN.CustomRenderers;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace ELBEREN.Views
{
    public partial class ResourceService : ContentPage
    {
        private ResourceService resourceServices;
        private StackLayout flipStack;
        private StackLayout marqueeResourceName;
        private SvgCachedImage location;
        private StackLayout capacityLayout;
        private SvgCachedImage capacity;
        private Label StartTimeUpdated;
        private Label StartEndTimeHifen;
        private Label EndTimeUpdated;
        private ListView AddonList;
        private StackLayout buttonLayout;
        private Button btnAttendees;
        private Button btnContinue;

        /// <summary>
        /// Looks up keys in the page dictionary first, then in the application resources, so page
        /// resources must be assigned before the first lookup.
        /// </summary>
        private void InitializeComponent()
        {
            object FindResource(string key) =>
                Resources.TryGetValue(key, out var value) ? value : Application.Current.Resources[key];

            double smallLabelFont = Device.GetNamedSize(NamedSize.Small, typeof(Label));
            double mediumLabelFont = Device.GetNamedSize(NamedSize.Medium, typeof(Label));
            double smallSingleLineFont = Device.GetNamedSize(NamedSize.Small, typeof(SingleLineLabel));

            // Page resources
            var labelStyle = new Style(typeof(Label))
            {
                Setters =
                {
                    new Setter { Property = Label.FontSizeProperty, Value = smallLabelFont },
                    new Setter { Property = Label.TextColorProperty, Value = Color.FromRgb(242, 109, 39) }
                }
            };
            var categoryLabelStyle = new Style(typeof(Label))
            {
                Setters =
                {
                    new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold },
                    new Setter { Property = Label.FontSizeProperty, Value = smallLabelFont },
                    new Setter { Property = Label.TextColorProperty, Value = Color.Black }
                }
            };
            var resources = new ResourceDictionary();
            resources.Add(labelStyle);
            resources.Add("CategoryLabel", categoryLabelStyle);
            resources.Add("boolConverter", new ELBEREN.Utilities.BooleanNotConverter());
            resources.Add("timeSpanConverter", new ELBEREN.Utilities.TimeSpanToTimeStringConverter());
            resources.Add("colorConverter", new ELBEREN.Utilities.ColorConverter());
            Resources = resources;

            resourceServices = this;
            this.SetBinding(Page.TitleProperty, "ResourceServiceTitleText");
            BackgroundColor = (Color)FindResource("LightBackgroundColor");

            Color subHeaderTextColour = (Color)FindResource("SubHeaderButtonTextColour");

            // Resource name header
            var resourceNameLabel = new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = mediumLabelFont,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                LineBreakMode = LineBreakMode.TailTruncation,
                TextColor = subHeaderTextColour
            };
            resourceNameLabel.SetBinding(Label.TextProperty, "Resource.ResourceName");

            marqueeResourceName = new StackLayout
            {
                Padding = new Thickness(0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal,
                Spacing = 0
            };
            var marqueeBehavior = new MarqueeBehavior();
            marqueeBehavior.SetBinding(MarqueeBehavior.PageWidthProperty, new Binding("Width", source: this));
            marqueeResourceName.Behaviors.Add(marqueeBehavior);
            marqueeResourceName.Children.Add(resourceNameLabel);

            var nameScroll = new CustomScrollView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalScrollBarVisibility = ScrollBarVisibility.Never,
                IsEnabled = Device.RuntimePlatform != Device.Android,
                Orientation = ScrollOrientation.Horizontal,
                Content = marqueeResourceName
            };
            Grid.SetRow(nameScroll, 0);
            Grid.SetColumn(nameScroll, 0);

            // Address
            location = new SvgCachedImage
            {
                Margin = new Thickness(0, 0, 10, 0),
                HeightRequest = 15,
                WidthRequest = 15
            };
            location.SetBinding(SvgCachedImage.ReplaceStringMapProperty, "ReplaceMap");
            location.SetValue(CachedImage.SourceProperty, new FFImageLoading.Forms.ImageSourceConverter().ConvertFromInvariantString("resource://ELBEREN.Resources.Location.svg"));

            var addressLabel = new SingleLineLabel
            {
                FontSize = smallSingleLineFont,
                TextColor = subHeaderTextColour
            };
            addressLabel.SetBinding(Label.TextProperty, "Resource.ResourceAddress");

            var addressLayout = new StackLayout
            {
                Padding = new Thickness(0, 10, 0, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal,
                Spacing = 0
            };
            addressLayout.Children.Add(location);
            addressLayout.Children.Add(addressLabel);

            // Capacity
            capacity = new SvgCachedImage
            {
                Margin = new Thickness(0, 0, 10, 0),
                HeightRequest = 15,
                WidthRequest = 15
            };
            capacity.SetBinding(SvgCachedImage.ReplaceStringMapProperty, "ReplaceMap");
            capacity.SetValue(CachedImage.SourceProperty, new FFImageLoading.Forms.ImageSourceConverter().ConvertFromInvariantString("resource://ELBEREN.Resources.Capacity.svg"));

            var capacityLabel = new SingleLineLabel
            {
                FontSize = smallSingleLineFont,
                TextColor = subHeaderTextColour
            };
            capacityLabel.SetBinding(Label.TextProperty, "CapacityText");

            capacityLayout = new StackLayout
            {
                Padding = new Thickness(0, 10, 0, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal,
                Spacing = 0
            };
            capacityLayout.Children.Add(capacity);
            capacityLayout.Children.Add(capacityLabel);

            var infoLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Vertical,
                Spacing = 0
            };
            infoLayout.Children.Add(addressLayout);
            infoLayout.Children.Add(capacityLayout);

            // Booking date and times
            var bookingDateLabel = new Label
            {
                FontSize = smallLabelFont,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                LineBreakMode = LineBreakMode.TailTruncation,
                TextColor = subHeaderTextColour,
                VerticalOptions = LayoutOptions.StartAndExpand
            };
            bookingDateLabel.SetBinding(Label.TextProperty, "BookingDateLongFormat");

            StartTimeUpdated = new Label
            {
                FontAttributes = FontAttributes.None,
                FontSize = smallLabelFont,
                LineBreakMode = LineBreakMode.NoWrap,
                TextColor = subHeaderTextColour
            };
            StartTimeUpdated.SetBinding(Label.TextProperty, "Resource.StartTimeUpdated");

            StartEndTimeHifen = new Label
            {
                FontSize = smallLabelFont,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Text = " - ",
                TextColor = subHeaderTextColour
            };

            EndTimeUpdated = new Label
            {
                FontAttributes = FontAttributes.None,
                FontSize = smallLabelFont,
                LineBreakMode = LineBreakMode.NoWrap,
                TextColor = subHeaderTextColour
            };
            EndTimeUpdated.SetBinding(Label.TextProperty, "Resource.EndTimeUpdated");

            var timeLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Orientation = StackOrientation.Horizontal,
                Spacing = 0,
                VerticalOptions = LayoutOptions.EndAndExpand
            };
            timeLayout.Children.Add(StartTimeUpdated);
            timeLayout.Children.Add(StartEndTimeHifen);
            timeLayout.Children.Add(EndTimeUpdated);

            var dateLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                MinimumWidthRequest = 150,
                Orientation = StackOrientation.Vertical,
                Spacing = 3
            };
            dateLayout.Children.Add(bookingDateLabel);
            dateLayout.Children.Add(timeLayout);

            var dateFrame = new Frame
            {
                Margin = new Thickness(3, 0, 3, 0),
                Padding = new Thickness(5, 10, 5, 5),
                BackgroundColor = (Color)FindResource("SubHeaderDateTimeBGColor"),
                CornerRadius = 5f,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.EndAndExpand,
                Content = dateLayout
            };

            var detailsLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 0
            };
            detailsLayout.Children.Add(infoLayout);
            detailsLayout.Children.Add(dateFrame);

            flipStack = new StackLayout
            {
                Padding = new Thickness(10, 10, 0, 10),
                BackgroundColor = (Color)FindResource("SubHeaderBGColor"),
                Spacing = 0
            };
            flipStack.Children.Add(nameScroll);
            flipStack.Children.Add(detailsLayout);

            var headerLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 3
            };
            headerLayout.Children.Add(flipStack);

            // Add-on list
            var contentGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            var pageLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 1,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            pageLayout.SetBinding(VisualElement.IsEnabledProperty, "IsSelected");

            AddonList = new ListView(ListViewCachingStrategy.RecycleElement)
            {
                BackgroundColor = (Color)FindResource("LightBackgroundColor"),
                HasUnevenRows = true,
                IsGroupingEnabled = true,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(AddonList, 0);
            Grid.SetColumn(AddonList, 0);
            AddonList.ItemSelected += AddonList_ItemSelected;
            AddonList.SetBinding(ListView.ItemsSourceProperty, "Addons");

            // Group headers show the sub-category and category; each row is an add-on cell.
            AddonList.GroupHeaderTemplate = CreateAddonItemTemplate();
            AddonList.ItemTemplate = new DataTemplate(CreateAddOnCell);

            contentGrid.Children.Add(AddonList);

            var messageLabel = new Label
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetRow(messageLabel, 0);
            Grid.SetColumn(messageLabel, 0);
            messageLabel.Style = categoryLabelStyle;
            messageLabel.SetBinding(Label.TextProperty, "CustomeMessage");
            contentGrid.Children.Add(messageLabel);

            var activityIndicator = new ActivityIndicator
            {
                BackgroundColor = (Color)FindResource("LightBackgroundColor")
            };
            activityIndicator.SetBinding(ActivityIndicator.IsRunningProperty, "IsBusy");
            activityIndicator.SetBinding(VisualElement.IsVisibleProperty, "IsBusy");
            Grid.SetRow(activityIndicator, 0);
            Grid.SetColumn(activityIndicator, 0);
            contentGrid.Children.Add(activityIndicator);

            // Buttons
            Thickness buttonMargin = Device.RuntimePlatform == Device.iOS
                ? new Thickness(10, 0, 10, 25)
                : Device.RuntimePlatform == Device.Android
                    ? new Thickness(5, 0, 5, 10)
                    : default(Thickness);

            btnAttendees = new Button
            {
                Margin = buttonMargin,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Style = (Style)FindResource("PrimaryButtonStyle"),
                VerticalOptions = LayoutOptions.EndAndExpand
            };
            Grid.SetRow(btnAttendees, 0);
            Grid.SetColumn(btnAttendees, 0);
            btnAttendees.SetBinding(Button.TextProperty, "AttendeesText");

            btnContinue = new Button
            {
                Margin = buttonMargin,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Style = (Style)FindResource("PrimaryButtonStyle"),
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            Grid.SetRow(btnContinue, 0);
            Grid.SetColumn(btnContinue, 1);
            btnContinue.SetBinding(Button.TextProperty, "ContinueText");

            var buttonGrid = new Grid();
            buttonGrid.ColumnDefinitions.Add(new ColumnDefinition());
            buttonGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            buttonGrid.Children.Add(btnAttendees);
            buttonGrid.Children.Add(btnContinue);

            buttonLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.End
            };
            Grid.SetRow(buttonLayout, 1);
            Grid.SetColumn(buttonLayout, 0);
            buttonLayout.Children.Add(buttonGrid);
            contentGrid.Children.Add(buttonLayout);

            pageLayout.Children.Add(headerLayout);
            pageLayout.Children.Add(contentGrid);

            // Named elements
            var nameScope = NameScope.GetNameScope(this) ?? new NameScope();
            NameScope.SetNameScope(this, nameScope);
            void RegisterName(string name, Element element)
            {
                nameScope.RegisterName(name, element);
                if (element.StyleId == null)
                {
                    element.StyleId = name;
                }
            }

            RegisterName("resourceServices", this);
            RegisterName("flipStack", flipStack);
            RegisterName("marqueeResourceName", marqueeResourceName);
            RegisterName("location", location);
            RegisterName("capacityLayout", capacityLayout);
            RegisterName("capacity", capacity);
            RegisterName("StartTimeUpdated", StartTimeUpdated);
            RegisterName("StartEndTimeHifen", StartEndTimeHifen);
            RegisterName("EndTimeUpdated", EndTimeUpdated);
            RegisterName("AddonList", AddonList);
            RegisterName("buttonLayout", buttonLayout);
            RegisterName("btnAttendees", btnAttendees);
            RegisterName("btnContinue", btnContinue);

            Content = pageLayout;
        }
    }
}
