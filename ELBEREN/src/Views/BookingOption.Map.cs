// Parts of the BookingOption pieces (Layout, TileArrangement) written for another version of the app: map groups,
// places and kiosks (App.placeObj, Config, PushType, HomeMap, ColleagueMap, DashboardMap, ScannerPage,
// BookingServices), which no file of this app defines. Nothing here is called; kept out of the build.
using FFImageLoading.Svg.Forms;
using ELBEREN.CustomRenderers;
using ELBEREN.Helpers;
using ELBEREN.Services;
using ELBEREN.Utilities;
using ELBEREN.ViewModels;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PancakeView;
using Xamarin.Forms.Xaml;

namespace ELBEREN.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class BookingOption : ContentPage,INotifyPropertyChanged
    {
        public BookingOption ()
		{
			InitializeComponent ();
            
            // Each time App sends the welcome-page message, the selected language is set back to
            // the default language code.
            MessagingCenter.Subscribe<App>(this, Constants.WelcomePageLoadMessage, (s) =>
            {

                Config.SelectedLanguage = Constants.GetDefualtLanguageData().Code;

            });

            Title = "Booking";
            mainStackLayout.IsVisible = false;

            // flag is true for a map group whose current place has neither an image map code nor
            // an SVG map code; the same test recurs below.
            bool flag = (App.isMapGroup && App.placeObj?.ImageMapCode == null && App.placeObj?.SvgMapCode == null);
            ButtonGrid.IsVisible = true;

            // The three amenity selections are cleared so the page starts with nothing chosen.
            App.deskOrRoomSelectedAmenity = null;
            App.floorSelectedAmenity = null;
            App.bookingSelectedAmenity = null;
            // One slot per map in listOfMaps2 when the flag case holds, otherwise none; a null
            // list also gives 0. With 3 maps this gives 3 slots, each null.
            ListOfPolyGons = new IDictionary<string, Color>[(App.isMapGroup && App.placeObj?.ImageMapCode == null && App.placeObj?.SvgMapCode == null) ? (App.listOfMaps2?.Count ?? 0) : 0];

           

            // In the flag case the header is set up here only when the page was not opened by QR
            // code and there are search floors.
            if (!App.isOpenByQrCode && flag && App.searchFloors!=null)
            {
                if(App.searchFloors.Count > 0)
                {
                    bookingOptionBackButton(true);
                }
            }

            // The flag path resets the stored codes, shows the subgrid, hides ButtonGrid unless
            // isNotNewPushPageNavigation is set and returns before the general header setup below.
            if (flag)
            {

                resetSavedValues();
                subgrid.IsVisible = true;
                if (!App.isNotNewPushPageNavigation)
                {
                    ButtonGrid.IsVisible = false;
                }

                App.isBookingOptionBackArrowEnabled = false;
                return;
            }

            bookingOptionBackButton(true);

        }

        // this method displays back arrow on the header if it is not home page else it doesn't
        public void bookingOptionBackButton(bool isRefreshButtonsNeeded)
        {

            // The back arrow is a toolbar item on iOS and the backImage view elsewhere, and only
            // iOS resets and redraws the buttons when asked.
            if (Xamarin.Forms.Device.RuntimePlatform == Device.iOS)
            {
                if (isRefreshButtonsNeeded)
                {
                    resetSavedValues();
                    refreshButtonImages();
                }

                // Needs more than one place and a top page whose type name differs from
                // PushType.HOME.
                if (App.listOfPlaces.Count > 1 && PushType.HOME != this.Navigation.NavigationStack.ElementAt(this.Navigation.NavigationStack.Count - 1).GetType().Name)
                {
                    ToolbarItems.Add(new ToolbarItem { IconImageSource = "back.png", Order = ToolbarItemOrder.Primary, Priority=-1, Command = new Command(() => Navigation.PopAsync()) });

                }
            }
            else
            {
                // Every platform other than iOS first hides backImage; the Android branch below
                // may show it again.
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
              
                // A match between the stored desk code for this client and the place's desk code
                // marks the desk button as selected. Any exception in this method is tracked with
                // the place's base IP and then rethrown.
                if (Constants.GetDataFromSqlStore(Constants.DeskCode, (int)App.placeObj?.Client?.Id) == deskCode)
                {
                    imgDesk.WidthRequest = (App.placeObj?.Desk == null) ? imgDesk.WidthRequest : (double)App.placeObj?.Desk?.ImageWidth;
                    imgDesk.HeightRequest = (App.placeObj?.Desk == null) ? imgDesk.HeightRequest : (double)App.placeObj?.Desk?.ImageHeight;
                    imgDesk.Source = "selected_Desk.svg";

                    bookADesk.TextColor = (Color)Application.Current.Resources["LightBlueColor"];

                    // Slot 0 holds the desk id and slot 1 the room id; 0 means nothing is
                    // selected.
                    App.selctedIDs[0] = (App.placeObj?.Desk == null) ? 0 : (int)App.placeObj?.Desk?.Id;

                    App.deskOrRoomSelectedAmenity =  (App.selctedIDs[0] != 0) ? App.placeObj?.Desk : null;
                }
                else
                {
                    // A disabled image stays disabled; otherwise the plain desk image is shown.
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

                    // The room check runs after the desk check, so a room match replaces the desk
                    // amenity, and a matching room with id 0 sets the amenity to null.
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
                int Index = ELBEREN.Utilities.Constants.FindSelectedPlace(Config.ServerIP);
                ELBEREN.Utilities.Constants.TrackError("Error while initializing BookingOption => " + ex.Message + "\n BackIP=>" + App.listOfPlaces[Index].BaseIP + "\n ");
                throw;
            }
        }

        public void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
        
            string titleName = "Home"; //  This need to be modify every time a page is added on navigation hirrarchy

            IList<Page> pagelst = this.Navigation.NavigationStack;
            
            // A new dictionary with each list passed through Clone; this copy, not
            // App.lookUpTableCompleteMap itself, is handed on.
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

                // Walks down from the top past popup and select-date pages. For a stack of three
                // with a popup on top, index 1 is reached and its title used; if every page is
                // skipped the title stays "Home".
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

            // The title must be exactly "Home". With more than one place and no QR code, the same
            // HomeMap instance is inserted below this page and then pushed.
            if (titleName.Equals("Home"))
            {
                HomeMap homeMap = new HomeMap(tempIntlookUpTable);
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
            // Navigates only while the label has the selected colour that refreshButtonImages
            // gives it; the room opens DashboardMap with 0 and the desk with 1.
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
            // Stores empty desk and room codes under the current client's id.
            Constants.AddDataIntoSqlStore(Constants.DeskCode, "", App.placeObj?.Client?.Id);
            Constants.AddDataIntoSqlStore(Constants.RoomCode, "", App.placeObj?.Client?.Id);
        }

        async Task CheckScanButtonFlag()
        {
            // The scan image shows whether an in-person booking exists for today; a null result
            // gives the no-scan image.
            var BookedDetails = await BookingServices.GetInPersonBookingForToday(false);
            if (BookedDetails != null)
            {
                imgScan.Source = "Scan.svg";
            }
            else
            {
                imgScan.Source = "NOScan.svg";
            }
        }
    }
}
