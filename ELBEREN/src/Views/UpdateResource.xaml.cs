/*
 * Lets an admin change a resource's photo and scan code, and checks the server connection when the
 * page opens. The resource constructor resolves the view model from the service locator, binds it,
 * builds the code scanner if scanning is allowed, and starts the server check in the background.
 * Tapping the photo opens a pick-or-take choice, uploads the image and reloads the resource
 * detail. The scan-code icon's image source doubles as the scanner's open/closed state: the tap
 * handler and the scan callback both read it, and a scan result is saved only while the icon shows
 * cancel.
 */
using ZXing;
using Plugin.Media;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.Media.Abstractions;
using ELBEREN.ViewModels;
using ELBEREN.Utilities;
using ELBEREN.Models;
using Microsoft.AppCenter.Crashes;
using ZXing.Net.Mobile.Forms;
using CommonServiceLocator;
using Unity.Lifetime;
using Unity;
using ELBEREN.Models.Booking;
using ELBEREN.Models.Admin;


namespace ELBEREN.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UpdateResource : ContentPage
    {
        /// <summary>
        /// Set only by the ResourceItem constructor; the photo upload, scan-code save and server
        /// check all read it.
        /// </summary>
        AdminResourceViewModel adminResourceViewModel;
        /// <summary>
        /// Created only inside the permission callback of InitizalizeScanner, when code scanning is
        /// enabled, the camera is available and permission is granted.
        /// </summary>
        ZXingScannerView zxing;
        ZXingDefaultOverlay overlay;
        /// <summary>
        /// These names are matched as substrings of the icon's lowercased source text to tell
        /// whether the camera section is open (cancel) or closed (edit).
        /// </summary>
        string cancelImage = "cancel";
        string editImage = "edit";

        /// <summary>
        /// The same photo recognizer is attached to both the edit icon and the photo itself, so
        /// tapping either starts the same upload flow.
        /// </summary>
        public UpdateResource()
        {
            InitializeComponent();
            NavigationPage.SetBackButtonTitle(this, GeneralConstants.BACK);
            var updatePhotoTap = new TapGestureRecognizer();
            updatePhotoTap.Tapped += (s, e) => UpdatePhoto_Clicked();
            imgEditPhoto.GestureRecognizers.Add(updatePhotoTap);
            imgResourcePhoto.GestureRecognizers.Add(updatePhotoTap);
            var updateBarcodeTap = new TapGestureRecognizer();
            updateBarcodeTap.Tapped += (s, e) => UpdateBarcode_Clicked();
            imgEditScanCode.GestureRecognizers.Add(updateBarcodeTap);
        }

        /// <summary>
        /// Chains to the parameterless constructor so the tap gestures are wired first. The view
        /// model is assigned before the scanner is built because the scan callback reads its
        /// ResourceDetail.
        /// </summary>
        public UpdateResource(ResourceItem resource) : this()
        {
            adminResourceViewModel = ServiceLocator.Current.GetInstance<AdminResourceViewModel>();
            adminResourceViewModel.ResourceDetail = resource;
            BindingContext = adminResourceViewModel;
            // The capacity row is shown only when the shared setting allows participants.
            capacityLayout.IsVisible = Shared.Instance.IsAllowParticipants;
            InitizalizeScanner();
            // Started once the view model is set: CheckServerStatus reads it.
            Task.Run(() => CheckServerStatus());
        }

        /// <summary>
        /// Acts only for an admin whose camera permission is granted. For example, a first tap
        /// while the icon shows edit switches it to cancel, shows the camera and starts scanning;
        /// the next tap switches it back and hides the section.
        /// </summary>
        private async void UpdateBarcode_Clicked()
        {
            try
            {
                if (await CheckAndRequestCameraPermission() && Shared.Instance.User.IsAdmin)
                {
                    // Comparison uses the source's lowercased text form, so any source whose text
                    // contains the edit name counts as closed.
                    if (imgEditScanCode.Source.ToString().ToLower().Contains(editImage))
                    {
                        imgEditScanCode.Source = cancelImage;
                        cameraSection.IsVisible = true;
                        zxing.IsAnalyzing = true;
                        zxing.IsScanning = true;
                    }
                    else
                    {
                        imgEditScanCode.Source = editImage;
                        cameraSection.IsVisible = false;
                    }
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Asks the user only when the permission is not already granted; any status other than
        /// Granted after the request, such as denied, yields false.
        /// </summary>
        public async Task<bool> CheckAndRequestCameraPermission()
        {
            var status = await Permissions.CheckStatusAsync<Permissions.Camera>();
            if (status != PermissionStatus.Granted)
                status = await Permissions.RequestAsync<Permissions.Camera>();

            return status == PermissionStatus.Granted;
        }

        private async void UpdatePhoto_Clicked()
        {
            try
            {
                if (Shared.Instance.User.IsAdmin)
                {
                    // Resolved separately from the page's field; it is used only to fetch the
                    // refreshed detail, which is then assigned to the bound view model so the page
                    // updates.
                    AdminResourceViewModel updateResourceViewModel = ServiceLocator.Current.GetInstance<AdminResourceViewModel>();
                    // If the sheet is dismissed or cancel is chosen, the result matches neither
                    // option and nothing further happens.
                    var selection = await DisplayActionSheet("", MessageConstants.Alert_Cancel, null, MessageConstants.Profile_TakePhoto, MessageConstants.Profile_ChoosePhoto);
                    await CrossMedia.Current.Initialize();
                    // Picked and taken photos are uploaded under this same file name.
                    string resourceName = "resource.jpg";

                    if (selection == MessageConstants.Profile_ChoosePhoto)
                    {
                        if (!CrossMedia.Current.IsPickPhotoSupported)
                        {
                            await DisplayAlert(MessageConstants.Photo_NoPick_Header, MessageConstants.Photo_NoPick_Message, MessageConstants.Alert_Ok);
                            return;
                        }
                        MediaFile file = await CrossMedia.Current.PickPhotoAsync();
                        if (file == null)
                        {
                            return;
                        }
                        // 512000 bytes is 500 × 1024, matching the 500 Kb in the message; a
                        // 600000-byte picture is rejected before any upload.
                        if (file.GetStream().Length > 512000)
                        {
                            await DisplayAlert("File too large!", "Maximum allowed file size is 500 Kb.", "Ok");
                            return;
                        }

                        // On success the detail is reloaded and the method returns; on failure
                        // control falls through to the alert below.
                        if(await adminResourceViewModel.UploadResourcePhoto(file.GetStream(),adminResourceViewModel.ResourceDetail.ResourceId,resourceName))
                        {
                            adminResourceViewModel.ResourceDetail = await updateResourceViewModel.GetResourceDetail(adminResourceViewModel.ResourceDetail.ResourceId);
                            return;
                        }

                        await DisplayAlert(MessageConstants.Alert_Heading, MessageConstants.Profile_UpdateResourcePhoto_NoSuccess, MessageConstants.Alert_Ok);
                    }
                    else if (selection == MessageConstants.Profile_TakePhoto)
                    {
                        if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
                        {
                            await DisplayAlert(MessageConstants.Photo_NoCamera_Header, MessageConstants.Photo_NoCamera_Message, MessageConstants.Alert_Ok);
                            return;
                        }

                        // Unlike a picked photo, a taken photo is not checked against the size
                        // limit before upload.
                        var file = await CrossMedia.Current.TakePhotoAsync(new Plugin.Media.Abstractions.StoreCameraMediaOptions
                        {
                            PhotoSize = PhotoSize.Medium,
                            CustomPhotoSize = 50,
                            Directory = "Photos",
                            Name = resourceName
                        });

                        if (file == null)
                            return;

                        if (await adminResourceViewModel.UploadResourcePhoto(file.GetStream(), adminResourceViewModel.ResourceDetail.ResourceId, resourceName))
                        {
                            adminResourceViewModel.ResourceDetail = await updateResourceViewModel.GetResourceDetail(adminResourceViewModel.ResourceDetail.ResourceId);
                            return;
                        }

                        await DisplayAlert(MessageConstants.Alert_Heading, MessageConstants.Profile_UpdateResourcePhoto_NoSuccess, MessageConstants.Alert_Ok);
                    }
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Scanning is enabled only when the global setting text is exactly "True"; any other value
        /// shows the no-access alert instead. The alerts here are not awaited, so the constructor
        /// carries on at once.
        /// </summary>
        public void InitizalizeScanner()
        {
            try
            {
                if (AppSettingHelper.GetGlobalSettingValueByKey("MobileGlobal_AllowedCodeScan") == "True")
                {
                    if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
                    {
                        DisplayAlert(MessageConstants.Photo_NoCamera_Header, MessageConstants.Photo_NoCamera_Message, MessageConstants.Alert_Ok);
                    }
                    else
                    {
                        // The scanner and overlay are built and added only when the callback
                        // reports true; otherwise the camera section stays empty.
                        DependencyService.Get<Contracts.IPermissionHelper>().GetDevicePermissions(res =>
                        {
                            if (res)
                            {
                                zxing = new ZXingScannerView
                                {
                                    HorizontalOptions = LayoutOptions.FillAndExpand,
                                    VerticalOptions = LayoutOptions.FillAndExpand,
                                    HeightRequest = 250
                                };

                                // The handler changes the UI, so its work is posted to the main
                                // thread.
                                zxing.OnScanResult += (result) =>
                                {
                                    Device.BeginInvokeOnMainThread(async () => {

                                        // The icon is switched back to edit before the first
                                        // await, so results queued behind this one find edit and
                                        // are dropped rather than saved twice.
                                        if (imgEditScanCode.Source.ToString().ToLower().Contains(cancelImage))
                                        {
                                            cameraSection.IsVisible = false;
                                            imgEditScanCode.Source = editImage;
                                            SaveResourceResponse response = await adminResourceViewModel.UpdateScanCode(adminResourceViewModel.ResourceDetail.ResourceId, result.ToString());
                                            // A null response is reported as a duplicate code. A
                                            // response echoing the scanned code updates the model
                                            // and label locally, and any other code is reported as
                                            // a failed update.
                                            if (response == null)
                                            {
                                                await DisplayAlert(MessageConstants.Error_Heading, MessageConstants.UpdateScanCode_Duplicate, MessageConstants.Alert_Ok);
                                            }
                                            else if (response.ScanCode.Equals(result.ToString()))
                                            {
                                                adminResourceViewModel.ResourceDetail.ScanCode = result.ToString();
                                                lblScanCode.Text = result.ToString();
                                            }
                                            else
                                            {
                                                await DisplayAlert(MessageConstants.Error_Heading, MessageConstants.UpdateScanCode_NoSuccess, MessageConstants.Alert_Ok);
                                            }
                                        }
                                    });
                                };

                                // The overlay is added to the section after the scanner, so it
                                // follows the scanner in the section's child order.
                                overlay = new ZXingDefaultOverlay()
                                {
                                    TopText = MessageConstants.Barcode_HoldPhone,
                                    BottomText = MessageConstants.Barcode_AutoScan,
                                };

                                cameraSection.Children.Add(zxing);
                                cameraSection.Children.Add(overlay);
                            }
                        });
                    }
                }
                else
                {
                    DisplayAlert(MessageConstants.Alert_Heading, MessageConstants.Scan_NoAccess, MessageConstants.Alert_Ok);
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Shown through the application's main page. Retry runs CheckServerStatus again, which can
        /// show this alert again, so the user can retry until the server answers or they cancel;
        /// cancel clears the busy flag and returns false.
        /// </summary>
        public async Task<bool> DisplayRetryAlert()
        {
            var result = await Application.Current.MainPage.DisplayAlert(MessageConstants.Alert_Heading, MessageConstants.Admin_ApiURLConnectionFailed, MessageConstants.Alert_Retry, MessageConstants.Alert_Cancel);
            switch (result)
            {
                case true:
                    return await CheckServerStatus();
                default:
                    adminResourceViewModel.IsBusy = false;
                    return false;
            }
        }

        /// <summary>
        /// Marks the view model busy, then asks it for the server status with an empty argument. A
        /// true result is returned straight away; a false one goes to the retry alert, whose answer
        /// becomes the result. The finally block clears the busy flag after any nested retries
        /// return.
        /// </summary>
        public async Task<bool> CheckServerStatus()
        {
            adminResourceViewModel.IsBusy = true;
            try
            {
                var result = await adminResourceViewModel.CheckServerStatus(string.Empty);
                return result ? result : await DisplayRetryAlert();
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
            finally
            {
                adminResourceViewModel.IsBusy = false;
            }
            // Reached only when an exception was caught and tracked, so a failed check counts as
            // unreachable.
            return false;
        }
    }
}
