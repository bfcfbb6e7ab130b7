/*
 * Hosts a full-screen barcode scanner page that sends each scanned code to a view model and routes
 * the user by the response type. The constructor resolves the ScanViewModel, loads the XAML,
 * applies the client colour and builds the scanner through IntilizeScanner, which adds a ZXing
 * camera view and an overlay to cameraSection. Each scan pauses analysis, shows a loader and
 * awaits the scan request. When the response names a property, it also loads participant rules and
 * the time zone into Shared.Instance. Found-booking responses open ScanDetail; other responses
 * show an alert and call OnAppearing, which turns analysis and scanning back on.
 */
using ELBEREN.Models;
using ELBEREN.Models.Scan;
using ELBEREN.Utilities;
using ELBEREN.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing.Mobile;
using ZXing;
using ZXing.Net.Mobile.Forms;
using CommonServiceLocator;
using ZXing.Common;
using Microsoft.AppCenter.Crashes;

namespace ELBEREN.Views
{
#pragma warning disable XAOB001 // Page at (6,10) requires x:DataType definition (compiled binding)
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ScanResource : ContentPage
#pragma warning restore XAOB001 // Page at (6,10) requires x:DataType definition (compiled binding)
    {
        /// <summary>
        /// Camera scanner view, created only in IntilizeScanner, so it stays null if setup never
        /// reached that point; OnAppearing checks for this.
        /// </summary>
        ZXingScannerView zxing;
        /// <summary>
        /// Overlay drawn with the scanner, holding the hint texts and the optional flash button.
        /// </summary>
        ZXingDefaultOverlay overlay;
        /// <summary>
        /// Resolved from the service locator before InitializeComponent, so if resolution throws,
        /// the XAML elements are never created.
        /// </summary>
        ScanViewModel ViewModel;

        public ScanResource()
        {
            try
            {
                // If this throws, cameraSection is still null in the catch block, and the scanner
                // is not built.
                ViewModel = ServiceLocator.Current.GetInstance<ScanViewModel>();
                InitializeComponent();
                NavigationPage.SetBackButtonTitle(this, GeneralConstants.BACK);
                NavigationPage.SetHasNavigationBar(this, false);
                // The page and back button colours come from an application property that must
                // already hold a hex colour string. A missing key or bad value throws here, and
                // the catch below reports the failure and still sets up the scanner.
                this.ScancodeLayout.BackgroundColor = Color.FromHex(Application.Current.Properties["ClientBackGroundColor"].ToString());
                this.Back.BackgroundColor = Color.FromHex(Application.Current.Properties["ClientBackGroundColor"].ToString());
                IntilizeScanner();
            }
            catch (Exception ex)
            {
                // Reports the failure and keeps the page alive instead of rethrowing out of the
                // constructor.
                Crashes.TrackError(ex);
                // Builds the scanner only if the failure came before IntilizeScanner created it
                // and the XAML has loaded, so the camera view is never added twice.
                if (zxing == null && this.cameraSection != null)
                {
                    IntilizeScanner();
                }
            }
        }

        /// <summary>
        /// Chooses scanning options by platform, creates the scanner view, wires its result handler
        /// and the flash button, and then adds both views to cameraSection.
        /// </summary>
        private void IntilizeScanner()
        {
            try
            {
                // Only iOS sets a camera resolution selector and native scanning; other platforms
                // keep the library defaults for these.
                if (Device.RuntimePlatform == "iOS") //Only need to do this for iOS.
                {
                    var options = new MobileBarcodeScanningOptions
                    {
                        CameraResolutionSelector = (List<CameraResolution> availableResolutions) => {
                            // Picks the resolution with the largest pixel area, so 1920x1080
                            // (2,073,600) wins over 1280x720 (921,600); an empty list yields null.
                            return availableResolutions
                             .OrderByDescending(r => r.Width * r.Height)
                             .FirstOrDefault();
                        },
                        PossibleFormats = new List<ZXing.BarcodeFormat>()
                    {
                        BarcodeFormat.QR_CODE, BarcodeFormat.QR_CODE, BarcodeFormat.AZTEC,
                        BarcodeFormat.CODABAR, BarcodeFormat.CODE_39, BarcodeFormat.CODE_93,
                        BarcodeFormat.CODE_128, BarcodeFormat.DATA_MATRIX, BarcodeFormat.EAN_8,
                        BarcodeFormat.EAN_13, BarcodeFormat.ITF, BarcodeFormat.MAXICODE,
                        BarcodeFormat.PDF_417, BarcodeFormat.RSS_14, BarcodeFormat.UPC_A,
                        BarcodeFormat.UPC_E
                    },
                        UseNativeScanning = true,
                        TryInverted = true,
                        AutoRotate = true,
                        TryHarder = true,
                        UseCode39ExtendedMode = true
                    };

                    zxing = new ZXingScannerView
                    {
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        Options = options
                    };
                }
                else
                {
                    var options = new MobileBarcodeScanningOptions
                    {
                        PossibleFormats = new List<ZXing.BarcodeFormat>()
                    {
                        BarcodeFormat.QR_CODE, BarcodeFormat.AZTEC, BarcodeFormat.CODABAR,
                        BarcodeFormat.CODE_39, BarcodeFormat.CODE_93, BarcodeFormat.CODE_128,
                        BarcodeFormat.DATA_MATRIX, BarcodeFormat.EAN_8, BarcodeFormat.EAN_13,
                        BarcodeFormat.ITF, BarcodeFormat.MAXICODE, BarcodeFormat.PDF_417,
                        BarcodeFormat.RSS_14, BarcodeFormat.UPC_A, BarcodeFormat.UPC_E
                    },
                        TryInverted = true,
                        AutoRotate = true,
                        TryHarder = true,
                        UseCode39ExtendedMode = true
                    };

                    zxing = new ZXingScannerView
                    {
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        Options = options
                    };
                }

                // The scanner may raise this off the UI thread, so the whole handling runs on the
                // main thread, where the labels, alerts and navigation are touched.
                zxing.OnScanResult += (result) =>
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        // Stops further results while this scan is handled, so one code does not
                        // start several requests; OnAppearing turns it back on.
                        zxing.IsAnalyzing = false;
                        scanActivityLoader.IsVisible = true;
                        ScanResponse scanApiResult = await ViewModel.ScanResourceForCheckInCheckOut(result.Text);
                        // The extra lookups run only when the response carries a resource with a
                        // non-blank PropertyId; otherwise the shared participant and time zone
                        // values keep their earlier contents.
                        if (scanApiResult != null && scanApiResult.ResourceLite != null && !string.IsNullOrWhiteSpace(scanApiResult.ResourceLite.PropertyId))
                        {
                            var resourceTypeResponse = await ViewModel.GetAllowParticipants(scanApiResult.ResourceLite.PropertyId);
                            if (resourceTypeResponse != null)
                            {
                                // Matches on resource type; if no entry matches,
                                // IsAllowParticipants keeps whatever value it already had.
                                var allowparticipantResource = resourceTypeResponse.Find(w => w.ResourceTypeId == scanApiResult.ResourceLite.ResourceTypeId);
                                if (allowparticipantResource != null)
                                {
                                    Shared.Instance.IsAllowParticipants = allowparticipantResource.AllowParticipants;
                                }
                            }
                            // Awaited after the participant lookup, so both requests run one after
                            // the other, not in parallel.
                            Shared.Instance.TimeZone = await ViewModel.GetTimeZone(scanApiResult.ResourceLite.PropertyId);
                            // The scanned text is copied onto the response only in this branch,
                            // before the response can be passed to ScanDetail.
                            scanApiResult.ScanCode = result.Text;
                        }
                        // Set for every scan, including failed or empty responses, before the
                        // response type is checked.
                        Shared.Instance.AvailableResourceSelected = true;
                        // A null response, or one typed Blank, is shown as an internal error,
                        // then the loader is hidden and scanning resumes.
                        if (scanApiResult != null && scanApiResult.BookingResponseType != (int)ScanBarCodeBookingResponseTypeEnum.Blank)
                        {
                            // The integer response type is cast to the enum; a value with no case
                            // below falls to the default branch.
                            switch ((ScanBarCodeBookingResponseTypeEnum)scanApiResult.BookingResponseType)
                            {
                                // This and the next two cases push ScanDetail with the full
                                // response; analysis stays paused until the page appears again and
                                // OnAppearing runs.
                                case ScanBarCodeBookingResponseTypeEnum.BookingFound:
                                    {
                                        await Navigation.PushAsync(new ScanDetail(scanApiResult));
                                        break;
                                    }

                                case ScanBarCodeBookingResponseTypeEnum.AlreadyCheckedinReadyForCheckout:
                                    {
                                        await Navigation.PushAsync(new ScanDetail(scanApiResult));
                                        break;
                                    }

                                case ScanBarCodeBookingResponseTypeEnum.BookingNotFound:
                                    {
                                        await Navigation.PushAsync(new ScanDetail(scanApiResult));
                                        break;
                                    }

                                // Alert cases share one pattern: show the message, hide the
                                // loader, then call OnAppearing directly to resume scanning on
                                // this page.
                                case ScanBarCodeBookingResponseTypeEnum.BookingFoundForOtherUser:
                                    {
                                        // This message, ResourceNotFound and the default show the
                                        // scanned text in brackets; the rule-based refusals below
                                        // do not.
                                        await DisplayAlert(MessageConstants.Alert_Heading, MessageConstants.BookingFoundForOtherUser + " (Scan Code :" + result.Text + ")", MessageConstants.Alert_Ok);
                                        this.scanActivityLoader.IsVisible = false;
                                        this.OnAppearing();
                                        break;
                                    }

                                case ScanBarCodeBookingResponseTypeEnum.ResourceNotFound:
                                    {
                                        await DisplayAlert(MessageConstants.Alert_Heading, MessageConstants.ResourceNotFound + " (Scan Code :" + result.Text + ")", MessageConstants.Alert_Ok);
                                        this.scanActivityLoader.IsVisible = false;
                                        this.OnAppearing();
                                        break;
                                    }

                                case ScanBarCodeBookingResponseTypeEnum.BookingFoundCheckInNotAllowed:
                                    {
                                        await DisplayAlert(MessageConstants.Alert_Heading, MessageConstants.BookingFoundCheckInNotAllowed, MessageConstants.Alert_Ok);
                                        this.scanActivityLoader.IsVisible = false;
                                        this.OnAppearing();
                                        break;
                                    }

                                case ScanBarCodeBookingResponseTypeEnum.BookingFoundChecOutNotAllowed:
                                    {
                                        await DisplayAlert(MessageConstants.Alert_Heading, MessageConstants.BookingFoundCheckOutNotAllowed, MessageConstants.Alert_Ok);
                                        this.scanActivityLoader.IsVisible = false;
                                        this.OnAppearing();
                                        break;
                                    }
                                case ScanBarCodeBookingResponseTypeEnum.ResourceFoundButRoleResourceGroupSecurityNotAllowed:
                                    {
                                        await DisplayAlert(MessageConstants.Alert_Heading, MessageConstants.ResourceFoundButRoleResourceGroupSecurityNotAllowed, MessageConstants.Alert_Ok);
                                        this.scanActivityLoader.IsVisible = false;
                                        this.OnAppearing();
                                        break;
                                    }
                                case ScanBarCodeBookingResponseTypeEnum.ResourceNotActive:
                                    {
                                        await DisplayAlert(MessageConstants.Alert_Heading, MessageConstants.ResourceNotActive, MessageConstants.Alert_Ok);
                                        this.scanActivityLoader.IsVisible = false;
                                        this.OnAppearing();
                                        break;
                                    }
                                // Any enum value not listed above, including one cast from an
                                // unknown integer, is reported as an internal error.
                                default:
                                    {
                                        await DisplayAlert(MessageConstants.Error_Heading, MessageConstants.API_Internal_Error + " (Scan Code :" + result.Text + ")", MessageConstants.Alert_Ok);
                                        this.scanActivityLoader.IsVisible = false;
                                        this.OnAppearing();
                                        break;
                                    }
                            }
                        }
                        else
                        {
                            await DisplayAlert(MessageConstants.Error_Heading, MessageConstants.API_Internal_Error + " (Scan Code :" + result.Text + ")", MessageConstants.Alert_Ok);
                            this.scanActivityLoader.IsVisible = false;
                            this.OnAppearing();
                        }
                    });

                // The flash button is offered only when the scanner reports a torch.
                overlay = new ZXingDefaultOverlay
                {
                    TopText = MessageConstants.Barcode_HoldPhone,
                    BottomText = MessageConstants.Barcode_AutoScan,
                    ShowFlashButton = zxing.HasTorch,
                };
                // Each tap flips the torch state of the scanner view.
                overlay.FlashButtonClicked += (sender, e) =>
                {
                    zxing.IsTorchOn = !zxing.IsTorchOn;
                };

                // The scanner is added before the overlay, so both are children of cameraSection
                // in that order.
                this.cameraSection.Children.Add(zxing);
                this.cameraSection.Children.Add(overlay);
            }
            catch (Exception ex)
            {
                // Setup failures are reported to AppCenter and swallowed. The page then shows no
                // camera view. OnAppearing skips the scanner if construction stopped before it
                // was created.
                Crashes.TrackError(ex);
                this.scanActivityLoader.IsVisible = false;
            }
            finally
            {
                // Runs after success and after a caught failure, so the loader is hidden when
                // setup ends either way.
                this.scanActivityLoader.IsVisible = false;
            }
        }

        /// <summary>
        /// Toggles the torch the same way as the overlay handler above, and assumes the scanner
        /// view has been created.
        /// </summary>
        private void ZXingDefaultOverlay_OnFlashButtonClicked(object sender, EventArgs e)
        {
            zxing.IsTorchOn = !zxing.IsTorchOn;
        }

        /// <summary>
        /// Called by the framework whenever the page is shown and by the scan handler after an
        /// alert; it restarts analysis and scanning when a scanner exists, then shows the scan
        /// layout.
        /// </summary>
        protected override void OnAppearing()
        {
            if (zxing != null)
            {
                zxing.IsAnalyzing = true;
                zxing.IsScanning = true;
            }
            this.ScancodeLayout.IsVisible = true;
        }

        /// <summary>
        /// Returns to the previous page on the navigation stack, since this page hides its own
        /// navigation bar.
        /// </summary>
        async void Back_Clicked(object sender, EventArgs e)
        {
            await Navigation.PopAsync();
        }
    }
}
