using FFImageLoading.Svg.Forms;
using ELBEREN.CustomRenderers;
using ELBEREN.Helpers;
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
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class BookingOption : ContentPage,INotifyPropertyChanged
    {
        private Grid rootgrid;
        private Grid subgrid;
        private StackLayout humburgerStack;
        private Label txthome;
        private PancakeView imgframe;
        private SvgCachedImage imgProfile1;
        private ColorFFImage imgProfileSVG1;
        private SvgCachedImage imgBG;
        private StackLayout logoStatck;
        private Grid ButtonGrid;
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

        public BookingOption ()
		{
			InitializeComponent ();
            
            // Each time the welcome page loads, the language resets to the default language code.
            MessagingCenter.Subscribe<App>(this, Constants.WelcomePageLoadMessage, (s) =>
            {

                Config.SelectedLanguage = Constants.GetDefualtLanguageData().Code;

            });

            Title = "Booking";
            mainStackLayout.IsVisible = false;

            // flag marks a map group whose place has neither an image map nor an SVG map; in that
            // case the page shows only the header and returns before the back button setup.
            bool flag = (App.isMapGroup && App.placeObj?.ImageMapCode == null && App.placeObj?.SvgMapCode == null);
            ButtonGrid.IsVisible = true;

            App.deskOrRoomSelectedAmenity = null;
            App.floorSelectedAmenity = null;
            App.bookingSelectedAmenity = null;
            // One polygon colour map per map in the group, or none when flag is false; a null map
            // list gives zero entries.
            ListOfPolyGons = new IDictionary<string, Color>[(App.isMapGroup && App.placeObj?.ImageMapCode == null && App.placeObj?.SvgMapCode == null) ? (App.listOfMaps2?.Count ?? 0) : 0];

           

            // Even in the map-group case, when not opened by QR code and floors were searched, the
            // back button and tile images are refreshed first.
            if (!App.isOpenByQrCode && flag && App.searchFloors!=null)
            {
                if(App.searchFloors.Count > 0)
                {
                    bookingOptionBackButton(true);
                }
            }

            if (flag)
            {

                resetSavedValues();
                subgrid.IsVisible = true;
                if (!App.isNotNewPushPageNavigation)
                {
                    // On a fresh push in the map-group case the tile grid is hidden; it stays only
                    // when the page is being reached again.
                    ButtonGrid.IsVisible = false;
                }

                App.isBookingOptionBackArrowEnabled = false;
                return;
            }

            bookingOptionBackButton(true);

        }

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

            imgFloorPlanColleague = CreateTileIcon("resource://ELBEREN.Resources.Colleagues.svg", 32);
            var colleagueLabel = CreateTileLabel("FloorPlanColleagueText");
            colleagueLabel.MaxLines = 2;
            frmFloorPlanColleague = CreateTile(0, 1, new Thickness(0, 13, 5, 5), imgFloorPlanColleague, colleagueLabel);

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
            Grid.SetRow(frame, row);
            Grid.SetColumn(frame, column);
            return frame;
        }

        private static Xamarin.Forms.ImageSource ResourceImage(string path)
        {
            return (Xamarin.Forms.ImageSource)new FFImageLoading.Forms.ImageSourceConverter().ConvertFromInvariantString(path);
        }

        /// <summary>
        /// Platforms other than Android and iOS get default(T), e.g. a zero Thickness or a default
        /// LayoutOptions.
        /// </summary>
        private static T OnPlatformValue<T>(T android, T iOS)
        {
            if (Device.RuntimePlatform == Device.Android)
                return android;
            if (Device.RuntimePlatform == Device.iOS)
                return iOS;
            return default(T);
        }

        // this method displays back arrow on the header if it is not home page else it doesn't
        public void bookingOptionBackButton(bool isRefreshButtonsNeeded)
        {

            if (Xamarin.Forms.Device.RuntimePlatform == Device.iOS)
            {
                if (isRefreshButtonsNeeded)
                {
                    resetSavedValues();
                    refreshButtonImages();
                }

                // The back toolbar item is added only when more than one place exists and the top
                // page is not the home page; each call with that true adds another item, since
                // existing items are never cleared here.
                if (App.listOfPlaces.Count > 1 && PushType.HOME != this.Navigation.NavigationStack.ElementAt(this.Navigation.NavigationStack.Count - 1).GetType().Name)
                {
                    ToolbarItems.Add(new ToolbarItem { IconImageSource = "back.png", Order = ToolbarItemOrder.Primary, Priority=-1, Command = new Command(() => Navigation.PopAsync()) });

                }
            }
            else
            {
                backImage.IsVisible = false;
            }

            if (Xamarin.Forms.Device.RuntimePlatform == Device.Android)
            {
                if (App.listOfPlaces.Count > 1)
                {
                    backImage.IsVisible = true;
                    backImage.HeightRequest = 25;
                    backImage.MinimumWidthRequest = 8;
                    backImage.WidthRequest = 25;
                }
                else
                {
                    backImage.IsVisible = false;
                }
            }
        }

        public void refreshButtonImages()
        {
            try
            {

                string deskCode = string.Empty, roomCode = string.Empty;


                    deskCode = App.placeObj?.Desk?.BookDeskCode;
                    roomCode = App.placeObj?.Room?.BookRoomCode;
              
                // The desk tile turns active only when the code saved for this client equals the
                // place's desk code; the cast of a null client id throws, which the catch logs and
                // rethrows.
                if (Constants.GetDataFromSqlStore(Constants.DeskCode, (int)App.placeObj?.Client?.Id) == deskCode)
                {
                    imgDesk.WidthRequest = (App.placeObj?.Desk == null) ? imgDesk.WidthRequest : (double)App.placeObj?.Desk?.ImageWidth;
                    imgDesk.HeightRequest = (App.placeObj?.Desk == null) ? imgDesk.HeightRequest : (double)App.placeObj?.Desk?.ImageHeight;
                    imgDesk.Source = "selected_Desk.svg";

                    bookADesk.TextColor = (Color)Application.Current.Resources["LightBlueColor"];

                    // Slot 0 of selctedIDs holds the desk id and slot 1 the room id; zero means
                    // nothing selected, and in that case no selected amenity is set.
                    App.selctedIDs[0] = (App.placeObj?.Desk == null) ? 0 : (int)App.placeObj?.Desk?.Id;

                    App.deskOrRoomSelectedAmenity =  (App.selctedIDs[0] != 0) ? App.placeObj?.Desk : null;
                }
                else
                {
                    // A tile already showing the disabled image keeps it, so refreshing never
                    // re-enables a desk that was disabled elsewhere.
                    imgDesk.Source = (imgDesk.Source as FileImageSource)?.File == "disabledDesk.svg" ?  "disabledDesk.svg" : "desk.png";
                    bookADesk.TextColor = (Color)Application.Current.Resources["unSelectedRoomColor"];

                    App.selctedIDs[0] = 0;
                }

                if (Constants.GetDataFromSqlStore(Constants.RoomCode, (int)App.placeObj?.Client?.Id) == roomCode)
                {
                    imgRoom.WidthRequest = (App.placeObj?.Room == null) ? imgRoom.WidthRequest : (double)App.placeObj?.Room?.ImageWidth;
                    imgRoom.HeightRequest = (App.placeObj?.Room == null) ? imgRoom.HeightRequest : (double)App.placeObj?.Room?.ImageHeight;
                    imgRoom.Source = "selectedroom.svg";

                    bookARoom.TextColor= (Color)Application.Current.Resources["LightBlueColor"];

                    App.selctedIDs[1] = (App.placeObj?.Room == null) ? 0 : (int)App.placeObj?.Room?.Id;

                    // When both desk and room match, the room runs second and its amenity replaces
                    // the desk's.
                    App.deskOrRoomSelectedAmenity = (App.selctedIDs[1] != 0) ? App.placeObj?.Room : null;

                }
                else
                {
                    imgRoom.Source = (imgRoom.Source as FileImageSource)?.File == "disabledRoom.svg" ? "disabledRoom.svg" : "room.png";
                    bookARoom.TextColor = (Color)Application.Current.Resources["unSelectedRoomColor"];

                    App.selctedIDs[1] = 0;
                }
            }
            catch (Exception ex)
            {
                // The error message includes the base address of the place found for the current
                // server, so a failure can be tied to a site.
                int Index = ELBEREN.Utilities.Constants.FindSelectedPlace(Config.ServerIP);
                ELBEREN.Utilities.Constants.TrackError("Error while initializing BookingOption => " + ex.Message + "\n BackIP=>" + App.listOfPlaces[Index].BaseIP + "\n ");
                throw;
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        public void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
        
            string titleName = "Home"; //  This need to be modify every time a page is added on navigation hirrarchy

            IList<Page> pagelst = this.Navigation.NavigationStack;
            
            // The lookup table is deep-copied per entry, so the page pushed or returned to gets
            // its own lists and does not share the app-wide ones.
            IDictionary<string, List<int>> tempIntlookUpTable = App.lookUpTableCompleteMap.ToDictionary(s => s.Key, s => s.Value.Clone());

            if (pagelst.Count >= 1)
            {
                Console.WriteLine("pagelst.Count" + pagelst.Count + "\n" + pagelst[pagelst.Count - 1].GetType().Name);

                //To handle more than 1 kiosk scenario
                if (App.isNotNewPushPageNavigation && App.isMapGroup && App.placeObj?.ImageMapCode == null && App.placeObj?.SvgMapCode == null)
                {
                    App.isNotNewPushPageNavigation = false;
                    ListOfPolyGons = new IDictionary<string, Color>[App.listOfMaps2.Count];
                }

                // Walk back from the top of the stack past popups and date-picker pages so the
                // title is taken from the last real page; if all are skipped the title stays
                // "Home".
                int tempindex = pagelst.Count - 1;
                while (tempindex >= 0 && (pagelst[tempindex].GetType().Name.Equals(PopupTypeSubType.POPUP) || pagelst[tempindex].GetType().Name.Equals(PushType.NAMESPACE + "." + PushType.SELECTDATE)))
                {
                    tempindex--;
                }
                if (tempindex != -1)
                {
                    titleName = pagelst[tempindex].Title;
                }
            }

            if (titleName.Equals("Home"))
            {
                HomeMap homeMap = new HomeMap(tempIntlookUpTable);
                // With several places and no QR entry, the home map is inserted beneath this page
                // before the push, so back from the home map does not return here.
                if (App.listOfPlaces.Count > 1 && !App.isOpenByQrCode)
                    this.Navigation.InsertPageBefore(homeMap, this);
                this.Navigation.PushAsync(homeMap, true);
            }
            else
            {
                Console.WriteLine("Referring to lastpage i.e" + pagelst[pagelst.Count - 1].Title);
                Page lastPage = pagelst[pagelst.Count - 1];

                ((IMapViewModel)lastPage.BindingContext).lookUpTableCompleteMap = tempIntlookUpTable;
                this.Navigation.PopAsync();
            }

            return;
        }

        public void LoadFloorPlanGrid(object sender, EventArgs e)
        {
            PopulateFloorPlangrid();
        }

        public void LoadFloorPlanColleagueGrid(object sender, EventArgs e)
        {
            ColleagueMap colleagueMap = new ColleagueMap(null);

            this.Navigation.PushAsync(colleagueMap, true);


        }

        public void LoadBookARoomGrid(object sender, EventArgs e)
        {
            // Room and desk tiles act only when their label has the selected colour set by
            // refreshButtonImages; a tap on an unselected tile does nothing.
            if (bookARoom.TextColor.Equals((Color)Application.Current.Resources["LightBlueColor"]))
            {
                this.Navigation.PushAsync(new DashboardMap(App.isOpenByQrCode, 0), true);

            }
        }

        public void LoadBookADeskGrid(object sender, EventArgs e)
        {
            if (bookADesk.TextColor.Equals((Color)Application.Current.Resources["LightBlueColor"]))
            {
                this.Navigation.PushAsync(new DashboardMap(App.isOpenByQrCode, 1), true);

            }
        }

        public void MyBookings_Tapped(object sender, EventArgs e)
        {
            this.Navigation.PushAsync(new MyBookings(null), true);

        }

        public void Scan_Tapped(object sender, EventArgs e)
        {
            
            this.Navigation.PushAsync(new ScannerPage(), true);

        }

        void resetSavedValues()
        {
            // Both saved codes are stored as empty strings for the current client, so
            // refreshButtonImages matches them only when the place's own code is also empty.
            Constants.AddDataIntoSqlStore(Constants.DeskCode, "", App.placeObj?.Client?.Id);
            Constants.AddDataIntoSqlStore(Constants.RoomCode, "", App.placeObj?.Client?.Id);
        }
    }
}
