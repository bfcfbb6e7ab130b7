/*
 * Shows the signed-in user's profile photo, a property picker and a language picker, and opens the
 * status-details and favourites pages. The constructor sets up the photo images and shows the
 * status and favourites frames only when Shared.Instance.WebAppVersion meets a minimum version and
 * a feature flag is on. It queues the property and language loads on the main thread, then
 * resolves and binds ProfileDetailsViewModel. A photo the user picks or takes is remembered as a
 * file path in Application.Current.Properties under a per-user key, with
 * Shared.Instance.IsUserUpdatedProfilePic flagged. Most handlers send exceptions to App Center
 * Crashes and carry on.
 */
using Microsoft.AppCenter.Crashes;
using ELBEREN.Models;
using ELBEREN.Utilities;
using ELBEREN.ViewModels;
using Plugin.Media;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Version = System.Version;

namespace ELBEREN.Views
{
    /// <summary>
    /// Page to display logged in user's profile
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProfilePage : ContentPage
    {
        /// <summary>
        /// Assigned only at the end of the constructor. The binding methods queued earlier read it,
        /// so they depend on running after the constructor returns.
        /// </summary>
        ProfileDetailsViewModel ViewModel;

        /// <summary>
        /// Constructor
        /// </summary>
        public ProfilePage()
        {
            InitializeComponent();

            NavigationPage.SetBackButtonTitle(this, GeneralConstants.BACK);

            // A path containing "userwhiteicon" hides the raster image and shows usericon.png in
            // imgProfileSVG1 instead. Both Sources are still set below either way.
            if (Shared.Instance.User.ProfilePhotoPath.Contains("userwhiteicon"))
            {
                imgProfile1.IsVisible = false;
                imgProfileSVG1.IsVisible = true;
            }
            imgProfile1.Source = Shared.Instance.User.ProfilePhotoPath;
            imgProfileSVG1.Source = "usericon.png";
            // One recognizer is attached to both images, so tapping whichever one is visible opens
            // the photo action sheet.
            var tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.NumberOfTapsRequired = 1;
            tapGestureRecognizer.Tapped += (s, e) =>
            {
                OnEditLabelClicked();
            };
            imgProfile1.GestureRecognizers.Add(tapGestureRecognizer);
            imgProfileSVG1.GestureRecognizers.Add(tapGestureRecognizer);
            // Queued rather than called directly: both methods are async void and read ViewModel,
            // which is only assigned further down.
            Device.BeginInvokeOnMainThread(() =>
            {
                BindProperty();
                BindLanguage();
            });

            // System.Version compares component by component, so "8.10" counts as newer than
            // "8.2". When WebAppVersion is empty, the frame keeps its XAML visibility. A malformed
            // version string throws here, and the constructor does not catch it.
            if (!string.IsNullOrWhiteSpace(Shared.Instance.WebAppVersion))
            {
                Version webAppVersion = new Version(Shared.Instance.WebAppVersion);
                Version epStatusMinVersion = new Version(GeneralConstants.AppVersion_V8200);
                if (webAppVersion >= epStatusMinVersion && Shared.Instance.IsEPStatusEnable)
                {
                    UpdateStatusFrame.IsVisible = true;
                }
                else
                {
                    UpdateStatusFrame.IsVisible = false;
                }
            }
            // Same version-and-flag gate as above, using the favourites minimum version and
            // IsFavouriteEnable.
            if (!string.IsNullOrWhiteSpace(Shared.Instance.WebAppVersion))
            {
                Version webAppVersion = new Version(Shared.Instance.WebAppVersion);
                Version favouritesMinVersion = new Version(GeneralConstants.AppVersion_V8400);
                if (webAppVersion >= favouritesMinVersion && Shared.Instance.IsFavouriteEnable)
                {
                    FavouritesFrame.IsVisible = true;
                }
                else
                {
                    FavouritesFrame.IsVisible = false;
                }
            }
            ViewModel = CommonServiceLocator.ServiceLocator.Current.GetInstance<ProfileDetailsViewModel>();
            BindingContext = ViewModel;
        }

        /// <summary>
        /// OnAppearing page
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // Repeats the constructor's favourites gate, so favourite resources are reloaded each
            // time the page appears, but only when that frame can be shown.
            if (!string.IsNullOrWhiteSpace(Shared.Instance.WebAppVersion))
            {
                Version webAppVersion = new Version(Shared.Instance.WebAppVersion);
                Version favouritesMinVersion = new Version(GeneralConstants.AppVersion_V8400);
                if (webAppVersion >= favouritesMinVersion && Shared.Instance.IsFavouriteEnable)
                {
                    await ViewModel.LoadFavouriteResources();
                }
            }

        }

        /// <summary>
        /// Offers delete, take or choose in an action sheet, then updates the stored per-user path,
        /// the shared flag and which image is visible.
        /// </summary>
        private async void OnEditLabelClicked()
        {
            try
            {
                string selection = string.Empty;
                // Delete is offered only when this user's key exists and holds a non-empty value.
                if (Application.Current.Properties.ContainsKey("profilePhoto-" + Shared.Instance.User.AppUserId) && !string.IsNullOrEmpty(Application.Current.Properties["profilePhoto-" + Shared.Instance.User.AppUserId].ToString()))
                {
                    // Argument order is title, cancel, destructive button, other buttons. The
                    // returned button text is matched against the constants below, so cancelling
                    // matches no branch and changes nothing.
                    selection = await DisplayActionSheet("", GeneralConstants.CANCEL, MessageConstants.Profile_DeletePhoto, MessageConstants.Profile_TakePhoto, MessageConstants.Profile_ChoosePhoto);
                }
                else
                {
                    selection = await DisplayActionSheet("", GeneralConstants.CANCEL, null, MessageConstants.Profile_TakePhoto, MessageConstants.Profile_ChoosePhoto);
                }
                // Initialize runs before any capability flag below is read.
                await CrossMedia.Current.Initialize();
                if (selection == MessageConstants.Profile_ChoosePhoto)
                {
                    if (!CrossMedia.Current.IsPickPhotoSupported)
                    {
                        await DisplayAlert(MessageConstants.Photo_NoPick_Header, MessageConstants.Photo_NoPick_Message, MessageConstants.Alert_Ok);
                        return;
                    }
                    var file = await CrossMedia.Current.PickPhotoAsync();

                    if (file == null)
                        return;
                    // 512000 bytes is 500 × 1024, or 500 KB. A 600,000-byte picture is rejected,
                    // and a 400,000-byte one is accepted. The camera branch has no such check.
                    if (file.GetStream().Length > 512000)
                    {
                        await DisplayAlert("File too large!", "Maximum allowed file size is 500 Kb.", "Ok");
                        return;
                    }

                    // Only the file path is stored, not the image bytes.
                    Application.Current.Properties["profilePhoto-" + Shared.Instance.User.AppUserId] = file.Path;
                    Shared.Instance.IsUserUpdatedProfilePic = true;
                    // The factory reopens the file each time the image source is loaded.
                    imgProfile1.Source = ImageSource.FromStream(() =>
                    {
                        return file.GetStream();
                    });
                    imgProfile1.IsVisible = true;
                    imgProfileSVG1.IsVisible = false;
                }
                else if (selection == MessageConstants.Profile_TakePhoto)
                {
                    if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
                    {
                        await DisplayAlert(MessageConstants.Photo_NoCamera_Header, MessageConstants.Photo_NoCamera_Message, MessageConstants.Alert_Ok);
                        return;
                    }

                    // The camera result is saved as "user.jpg" in a "Photos" directory at medium
                    // size.
                    var file = await CrossMedia.Current.TakePhotoAsync(new Plugin.Media.Abstractions.StoreCameraMediaOptions
                    {
                        PhotoSize = Plugin.Media.Abstractions.PhotoSize.Medium,
                        CustomPhotoSize = 50,
                        Directory = "Photos",
                        Name = "user.jpg"
                    });

                    if (file == null)
                        return;
                    Application.Current.Properties["profilePhoto-" + Shared.Instance.User.AppUserId] = file.Path;
                    Shared.Instance.IsUserUpdatedProfilePic = true;
                    imgProfile1.Source = ImageSource.FromStream(() =>
                    {
                        return file.GetStream();
                    });
                    imgProfile1.IsVisible = true;
                    imgProfileSVG1.IsVisible = false;
                }
                else if (selection == MessageConstants.Profile_DeletePhoto)
                {
                    // Removing the key and clearing the flag makes the server path the source
                    // again. The same "userwhiteicon" rule as the constructor then picks which
                    // image is visible.
                    Shared.Instance.IsUserUpdatedProfilePic = false;
                    Application.Current.Properties.Remove("profilePhoto-" + Shared.Instance.User.AppUserId);
                    imgProfile1.Source = Shared.Instance.User.ProfilePhotoPath;
                    if (Shared.Instance.User.ProfilePhotoPath.Contains("userwhiteicon"))
                    {
                        imgProfile1.IsVisible = false;
                        imgProfileSVG1.IsVisible = true;
                    }
                    else
                    {
                        imgProfile1.IsVisible = true;
                        imgProfileSVG1.IsVisible = false;
                    }
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// The message is sent only after the modal push has completed, with an empty string as
        /// sender, so the new StatusDetails page already exists when "LoadStatusDetail" goes out.
        /// </summary>
        private async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            await Navigation.PushModalAsync(new StatusDetails());
            MessagingCenter.Send("", "LoadStatusDetail", "Load");
        }

        /// <summary>
        /// Loads the property list and selects the user's primary property when it is present,
        /// otherwise the first entry. Example: with three properties where the second matches
        /// PrimaryPropertyId, that one is selected, its Name is stored in Shared and the selection
        /// handler runs.
        /// </summary>
        private async void BindProperty()
        {

            ViewModel.IsBusy = true;
            try
            {
                ViewModel.PropertyList = await ViewModel.GetLocation();
                // Both view-model properties end up pointing at the same list returned by
                // GetLocation.
                ViewModel.AllRegionPropertyList = ViewModel.PropertyList;
                propertyList.ItemsSource = ViewModel.PropertyList;
                if (ViewModel.PropertyList != null && ViewModel.PropertyList.Count > 1)
                {
                    var myPrimaryProperty = ViewModel.PropertyList.Any(p => p.PropertyId == Shared.Instance.User.PrimaryPropertyId);
                    if (myPrimaryProperty)
                    {
                        propertyList.SelectedItem = ViewModel.PropertyList.FirstOrDefault(p => p.PropertyId == Shared.Instance.User.PrimaryPropertyId);
                        if (propertyList.SelectedItem != null)
                            Shared.Instance.PrimaryPropertyName = (propertyList.SelectedItem as Property).Name;
                        // Called directly so that SelectedPropertyId is recorded and that
                        // property's settings are loaded.
                        PropertyList_SelectedIndexChanged(null, null);
                    }
                    else
                        propertyList.SelectedIndex = 0;
                }

                else if (ViewModel.PropertyList != null && ViewModel.PropertyList.Count == 1)
                {
                    propertyList.SelectedIndex = 0;
                }

                // With a null or empty list nothing is selected, so this cast yields null and the
                // access throws. That exception goes to Crashes instead of loading settings.
                await ViewModel.GetPropertyBasedSettings((propertyList.SelectedItem as Property).PropertyId);

            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
            // Placed after the catch, so IsBusy is cleared whether or not loading failed.
            ViewModel.IsBusy = false;
        }

        /// <summary>
        /// Settings are fetched only when the chosen PropertyId differs from
        /// ViewModel.SelectedPropertyId, so choosing the same property again does nothing.
        /// </summary>
        private async void PropertyList_SelectedIndexChanged(object sender, EventArgs e)
        {

            ViewModel.IsBusy = true;
            try
            {
                if (propertyList.SelectedItem != null)
                {
                    string propertyId = (propertyList.SelectedItem as Property).PropertyId;
                    if (ViewModel.SelectedPropertyId != propertyId)
                    {
                        ViewModel.SelectedPropertyId = propertyId;
                        await ViewModel.GetPropertyBasedSettings(propertyId);
                    }
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
            ViewModel.IsBusy = false;

        }

        /// <summary>
        /// Fills the language picker and preselects the entry whose CountryId equals the user's
        /// LanguagePreference.
        /// </summary>
        private async void BindLanguage()
        {

            ViewModel.IsBusy = true;

            try
            {

                var language = await ViewModel.GetLanguage();
                // A null or empty result leaves the picker unfilled and untouched.
                if (language != null && language.Any())
                {
                    languageList.ItemsSource = language;
                    // If no entry matches, SelectedItem is null. The handler's DisplayName access
                    // then throws and is reported to Crashes, leaving SelectedLanguage unchanged.
                    languageList.SelectedItem = language.FirstOrDefault(x => x.CountryId == Shared.Instance.User.LanguagePreference);
                    languageList_SelectedIndexChanged(null, null);
                }
            }

            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }

            ViewModel.IsBusy = false;

        }

        /// <summary>
        /// Copies the chosen language's DisplayName into the view model, and only when it differs
        /// from the current value.
        /// </summary>
        private void languageList_SelectedIndexChanged(object sender, EventArgs e)
        {
            ViewModel.IsBusy = true;

            try
            {
                string displayName = (languageList.SelectedItem as LanguageModel).DisplayName;

                if (ViewModel.SelectedLanguage != displayName)
                {
                    ViewModel.SelectedLanguage = displayName;
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }

            ViewModel.IsBusy = false;
        }

        /// <summary>
        /// Pushed onto the navigation stack rather than shown modally. The "LoadFavouriteDetail"
        /// message follows once the push has completed.
        /// </summary>
        private async void Favourites_Tapped(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new FavouritesView());
            MessagingCenter.Send("", "LoadFavouriteDetail", "Load");
        }
    }
}
