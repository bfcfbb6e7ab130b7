/*
 * Builds the booking options page's whole view tree in code: a header with menu, title, logout and
 * profile picture over a background and client logo, and below it a two-column grid of six tiles.
 * Static helpers make each tile's icon, label and frame, and every bound property is given by
 * path, so the page fills in from its BindingContext. The tile grid turns on and off with IsReady,
 * and the spinner runs while IsBusy is set.
 */
using FFImageLoading.Svg.Forms;
using ELBEREN.CustomRenderers;
using ELBEREN.Utilities;
using ELBEREN.ViewModels;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PancakeView;
using Xamarin.Forms.Xaml;

namespace ELBEREN.Views
{
	public partial class BookingOption : ContentPage,INotifyPropertyChanged
    {
        private Grid rootgrid;
        private Grid subgrid;
        private StackLayout humburgerStack;
        private Label txthome;
        private PancakeView imgframe;
        /// <summary>
        /// Both profile images bind User.ProfilePhotoPath; imgProfile1 starts visible inside the
        /// round frame, while imgProfileSVG1 starts hidden.
        /// </summary>
        private SvgCachedImage imgProfile1;
        private ColorFFImage imgProfileSVG1;
        private SvgCachedImage imgBG;
        private StackLayout logoStatck;
        private Grid ButtonGrid;
        /// <summary>
        /// Kept as a field; this is the first tile row, which holds both floor plan tiles.
        /// </summary>
        private RowDefinition FloorPlanGridHeight;
        private Frame frmFloorPlan;
        private SvgCachedImage imgFloorPlan;
        private Frame frmFloorPlanColleague;
        private SvgCachedImage imgFloorPlanColleague;
        private Frame frmBookRoom;
        private SvgCachedImage imgRoom;
        private Label bookARoom;
        private Frame frmBookDesk;
        private SvgCachedImage imgDesk;
        private Label bookADesk;
        private Frame frmMyBooking;
        private SvgCachedImage imgBookings;
        private Frame frmScan;
        private SvgCachedImage imgScan;

        /// <summary>
        /// Resources is set first because the logo binding later looks up imagePathConverter in it,
        /// and that lookup throws if the key is absent.
        /// </summary>
        private void InitializeComponent()
        {
            Resources = new ResourceDictionary
            {
                { "HomeBackgroundColor", Color.FromRgb(250, 251, 253) },
                { "imagePathConverter", new ImagePathConverter() }
            };

            BackgroundColor = (Color)Application.Current.Resources["LightBackgroundColor"];
            NavigationPage.SetHasBackButton(this, false);
            NavigationPage.SetHasNavigationBar(this, false);

            var menuImage = new ColorImage
            {
                Source = "humburger.png",
                HeightRequest = 20,
                WidthRequest = 20,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            menuImage.SetDynamicResource(ColorImage.TintColorProperty, "NavbarTxtcolor");
            var menuTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            menuTap.Tapped += TapGestureRecognizer_Tapped;
            menuImage.GestureRecognizers.Add(menuTap);

            humburgerStack = new StackLayout
            {
                Padding = OnPlatformValue(new Thickness(0), new Thickness(15, 5, 0, 0)),
                Children = { menuImage }
            };

            txthome = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                FontAttributes = FontAttributes.Bold,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = OnPlatformValue(LayoutOptions.StartAndExpand, LayoutOptions.CenterAndExpand),
                Padding = OnPlatformValue(new Thickness(0), new Thickness(20, 5, 0, 0))
            };
            txthome.SetBinding(Label.TextProperty, "HomeText");
            txthome.SetDynamicResource(Label.TextColorProperty, "ButtonTextColour");

            var titleStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 30,
                Children = { humburgerStack, txthome }
            };
            Grid.SetColumn(titleStack, 0);

            var logoutImage = new ColorImage
            {
                Source = "logout.png",
                VerticalOptions = LayoutOptions.Center
            };
            logoutImage.SetDynamicResource(ColorImage.TintColorProperty, "NavbarTxtcolor");
            logoutImage.SetBinding(VisualElement.IsVisibleProperty, "IsLogoutButtonVisible");
            var logoutTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            logoutTap.SetBinding(TapGestureRecognizer.CommandProperty, "LogoutCommand");
            logoutImage.GestureRecognizers.Add(logoutTap);

            imgProfile1 = new SvgCachedImage
            {
                DownsampleHeight = 150,
                DownsampleWidth = 150,
                WidthRequest = 35,
                HeightRequest = 40,
                Aspect = Aspect.AspectFill,
                IsVisible = true,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill
            };
            imgProfile1.SetBinding(FFImageLoading.Forms.CachedImage.SourceProperty, "User.ProfilePhotoPath");

            imgframe = new PancakeView
            {
                BackgroundColor = Color.Transparent,
                Margin = new Thickness(0, 10, 0, 10),
                CornerRadius = new CornerRadius(30),
                HeightRequest = 35,
                WidthRequest = 34,
                IsVisible = true,
                Content = imgProfile1
            };
            Grid.SetRow(imgframe, 0);

            imgProfileSVG1 = new ColorFFImage
            {
                DownsampleHeight = 150,
                DownsampleWidth = 150,
                WidthRequest = 30,
                HeightRequest = 30,
                IsVisible = false
            };
            imgProfileSVG1.SetDynamicResource(ColorFFImage.TintColorProperty, "NavbarTxtcolor");
            imgProfileSVG1.SetBinding(FFImageLoading.Forms.CachedImage.SourceProperty, "User.ProfilePhotoPath");
            Grid.SetRow(imgProfileSVG1, 0);

            var profileGrid = new Grid
            {
                RowDefinitions = { new RowDefinition { Height = GridLength.Auto } },
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Children = { imgframe, imgProfileSVG1 }
            };

            var actionStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 20,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Padding = OnPlatformValue(new Thickness(0), new Thickness(0, 5, 0, 0)),
                Children = { logoutImage, profileGrid }
            };
            Grid.SetColumn(actionStack, 1);

            subgrid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Auto }
                },
                HeightRequest = 55,
                Padding = OnPlatformValue(new Thickness(20, 0, 20, 0), new Thickness(15, 0, 15, 0)),
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Children = { titleStack, actionStack }
            };
            Grid.SetRow(subgrid, 0);

            var homeBackground = new Image
            {
                Source = "home_bg",
                Aspect = Aspect.AspectFill,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand
            };
            Grid.SetRow(homeBackground, 0);
            Grid.SetColumn(homeBackground, 0);
            Grid.SetRowSpan(homeBackground, 2);
            Grid.SetColumnSpan(homeBackground, 1);

            imgBG = new SvgCachedImage
            {
                Aspect = Aspect.Fill,
                Source = ResourceImage("resource://ELBEREN.Resources.BG.svg"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            imgBG.SetBinding(SvgCachedImage.ReplaceStringMapProperty, "ReplaceMap");
            Grid.SetRow(imgBG, 0);
            Grid.SetColumn(imgBG, 0);
            Grid.SetRowSpan(imgBG, 2);
            Grid.SetColumnSpan(imgBG, 1);

            var logoImage = new Image
            {
                HeightRequest = 120,
                WidthRequest = 180
            };
            logoImage.SetBinding(Image.SourceProperty, new Binding("ClientLogoUrl", converter: (IValueConverter)Resources["imagePathConverter"], converterParameter: "Logo"));

            logoStatck = new StackLayout
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Padding = new Thickness(0, 47, 0, 0),
                Children = { logoImage }
            };
            Grid.SetRow(logoStatck, 0);
            Grid.SetColumn(logoStatck, 0);

            var headerGrid = new Grid
            {
                ColumnDefinitions = { new ColumnDefinition() },
                RowDefinitions = { new RowDefinition { Height = GridLength.Star } },
                Children = { homeBackground, imgBG, logoStatck }
            };
            Grid.SetRow(headerGrid, 1);

            rootgrid = new Grid
            {
                RowSpacing = 0,
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Star }
                },
                Children = { subgrid, headerGrid }
            };
            Grid.SetRow(rootgrid, 0);
            Grid.SetColumn(rootgrid, 0);

            imgFloorPlan = CreateTileIcon("resource://ELBEREN.Resources.FloorPlan.svg", 40);
            frmFloorPlan = CreateTile(0, 0, new Thickness(0, 13, 5, 5), imgFloorPlan, CreateTileLabel("FloorPlanText"));
            frmFloorPlan.StyleId = "frmFloorPlan";

            imgFloorPlanColleague = CreateTileIcon("resource://ELBEREN.Resources.Colleagues.svg", 32);
            var colleagueLabel = CreateTileLabel("FloorPlanColleagueText");
            colleagueLabel.MaxLines = 2;
            frmFloorPlanColleague = CreateTile(0, 1, new Thickness(0, 13, 5, 5), imgFloorPlanColleague, colleagueLabel);
            // FloorPlan_Tapped tells the two floor plan tiles apart by StyleId, as x:Name would set it.
            frmFloorPlanColleague.StyleId = "frmFloorPlanColleague";

            imgRoom = CreateTileIcon("resource://ELBEREN.Resources.Room.svg", 40);
            bookARoom = CreateTileLabel("BookARoomText");
            frmBookRoom = CreateTile(1, 0, new Thickness(0, 13, 5, 5), imgRoom, bookARoom);

            imgDesk = CreateTileIcon("resource://ELBEREN.Resources.Desk.svg", 40);
            bookADesk = CreateTileLabel("BookADeskText");
            frmBookDesk = CreateTile(1, 1, new Thickness(5, 13, 0, 5), imgDesk, bookADesk);

            imgBookings = CreateTileIcon("resource://ELBEREN.Resources.Bookings.svg", 40);
            frmMyBooking = CreateTile(2, 0, new Thickness(0, 13, 5, 5), imgBookings, CreateTileLabel("MyBookingsText"));

            imgScan = CreateTileIcon("resource://ELBEREN.Resources.Scan.svg", 40);
            frmScan = CreateTile(2, 1, new Thickness(5, 13, 0, 5), imgScan, CreateTileLabel("ScanText"));

            FloorPlanGridHeight = new RowDefinition { Height = GridLength.Star };

            ButtonGrid = new Grid
            {
                RowSpacing = 15,
                ColumnSpacing = 15,
                Padding = new Thickness(10),
                Margin = new Thickness(8, 0, 8, 5),
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(50, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(50, GridUnitType.Star) }
                },
                RowDefinitions =
                {
                    FloorPlanGridHeight,
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Star }
                },
                Children = { frmFloorPlan, frmFloorPlanColleague, frmBookRoom, frmBookDesk, frmMyBooking, frmScan }
            };
            ButtonGrid.SetBinding(VisualElement.IsEnabledProperty, "IsReady");
            Grid.SetRow(ButtonGrid, 1);
            Grid.SetColumn(ButtonGrid, 0);

            var activityIndicator = new ActivityIndicator();
            activityIndicator.SetBinding(ActivityIndicator.IsRunningProperty, "IsBusy");
            Grid.SetColumn(activityIndicator, 0);
            Grid.SetRow(activityIndicator, 1);

            Content = new Grid
            {
                RowSpacing = 0,
                ColumnDefinitions = { new ColumnDefinition() },
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(35, GridUnitType.Star) },
                    new RowDefinition { Height = new GridLength(65, GridUnitType.Star) }
                },
                Children = { rootgrid, ButtonGrid, activityIndicator }
            };
        }

        private static SvgCachedImage CreateTileIcon(string resource, double size)
        {
            var icon = new SvgCachedImage
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                WidthRequest = size,
                HeightRequest = size,
                Source = ResourceImage(resource)
            };
            // ReplaceStringMap edits the SVG text before it renders, so every icon follows the
            // view model's ReplaceMap.
            icon.SetBinding(SvgCachedImage.ReplaceStringMapProperty, "ReplaceMap");
            return icon;
        }

        private static Label CreateTileLabel(string textPath)
        {
            var label = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center
            };
            label.SetBinding(Label.TextProperty, textPath);
            return label;
        }

        private static Frame CreateTile(int row, int column, Thickness padding, View icon, View label)
        {
            var frame = new Frame
            {
                IsVisible = true,
                CornerRadius = 10,
                HasShadow = false,
                Padding = padding,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Content = new StackLayout { Children = { icon, label } }
            };
            // Row and column are stored on the frame now and take effect once ButtonGrid adds it
            // to Children.
            Grid.SetRow(frame, row);
            Grid.SetColumn(frame, column);
            return frame;
        }

        private static Xamarin.Forms.ImageSource ResourceImage(string path)
        {
            return (Xamarin.Forms.ImageSource)new FFImageLoading.Forms.ImageSourceConverter().ConvertFromInvariantString(path);
        }

        private static T OnPlatformValue<T>(T android, T iOS)
        {
            // On any platform other than Android or iOS, default(T) is returned, so a Thickness
            // comes back as zero padding.
            if (Device.RuntimePlatform == Device.Android)
                return android;
            if (Device.RuntimePlatform == Device.iOS)
                return iOS;
            return default(T);
        }

        protected override void OnDisappearing()
        {
            // Only forwards to the base class.
            base.OnDisappearing();
        }
    }
}
