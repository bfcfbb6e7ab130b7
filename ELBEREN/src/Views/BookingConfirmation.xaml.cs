/*
 * Shows the result screen after a booking is made, updated or cancelled, and lets the user cancel
 * it from there. The main constructor copies the booking details from a ResourceDetailViewModel
 * into a new BookingConfirmationViewModel, picks the confirmation message from flags and the
 * status list in Shared.Instance, clears some of that shared state and then binds the page. A
 * background task fetches the cancellation settings for the property and sets the cancel button's
 * visibility on the main thread. When a cancellation succeeds, the main page is replaced by a new
 * instance of this page built in cancellation mode.
 */
using Microsoft.AppCenter.Crashes;
using ELBEREN.Contracts;
using ELBEREN.CustomRenderers;
using ELBEREN.Models;
using ELBEREN.Utilities;
using ELBEREN.ViewModels;
using Plugin.Clipboard;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ELBEREN.Views
{

    /// <summary>
    /// view class for booking confirmation screen
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BookingConfirmation : ContentPage
    {
        /// <summary>
        /// instance of resource detail view model for instance created
        /// </summary>
        private ResourceDetailViewModel _resourceDetailViewModel = null;
        /// <summary>
        /// property for hold viewmodel
        /// </summary>
        private BookingConfirmationViewModel viewModel;
        /// <summary>
        /// constructor for booking confirmation screen
        /// </summary>
        public BookingConfirmation()
        {
            // The chained parameterized constructor wires Cancel, Home and Home1, which exist only
            // after InitializeComponent has run, so this call must come first.
            InitializeComponent();
            NavigationPage.SetBackButtonTitle(this, GeneralConstants.BACK);
        }

        /// <summary>
        /// constructor for booking confirmation screen
        /// </summary>
        /// <param name="resourceDetailViewModel"></param>
        /// <param name="isCancelation"></param>
        public BookingConfirmation(ResourceDetailViewModel resourceDetailViewModel, bool isCancelation) : this() {
            try
            {
                _resourceDetailViewModel = resourceDetailViewModel;
                viewModel = new BookingConfirmationViewModel();
                // The cancellation flag is also set when the user lacks the CanCancel permission,
                // so such users get the same view as a page shown after a cancellation.
                viewModel.IsCancellation = isCancelation || !Shared.Instance.User.CanCancel;
                // With a null Resource, these view model fields keep their defaults and the page
                // still shows.
                if (resourceDetailViewModel.Resource != null)
                {
                    viewModel.ResourceName = resourceDetailViewModel.Resource.ResourceName;
                    viewModel.ResourceAddress = resourceDetailViewModel.Resource.ResourceAddress;
                    viewModel.BookingDate = resourceDetailViewModel.Resource.BookingDate;
                    viewModel.StartTime = resourceDetailViewModel.Resource.StartTime;
                    viewModel.EndTime = resourceDetailViewModel.Resource.EndTime;
                    var timeFormatConvert = new TimeSpanToTimeStringConverter();
                    viewModel.StartTimeUpdated = resourceDetailViewModel.Resource.StartTimeUpdated;
                    viewModel.EndTimeUpdated = resourceDetailViewModel.Resource.EndTimeUpdated;
                    viewModel.IsAuth = resourceDetailViewModel.Resource.IsRequireAuth;
                    viewModel.BookingDateLongFormat = viewModel.GetLongFormatDate(resourceDetailViewModel.Resource.BookingDate);
                }
                // This task is not awaited, so the constructor finishes before the settings
                // arrive. The button's visibility is updated later from the background thread
                // through the main-thread dispatcher.
                Task.Run(async () =>
                {
                    this.GetCancelBRESettings().Wait();
                });
                // The message is chosen in a fixed order: cancellation first, then any edit flow,
                // and otherwise the default status of the booking.
                if (isCancelation)
                {
                    viewModel.ConfirmationMessage = MessageConstants.Booking_Cancellation_Message;
                }
                #region Update the text for Booking Confirm screen else than Booking cancelation
                else if(Shared.Instance.IsEditBooking || Shared.Instance.IsMyBookingsToServices || Shared.Instance.IsClientMatterorGLcodeEnabledinEditBooking)
                {
                    viewModel.ConfirmationMessage = MessageConstants.BookingUpdationMessage;
                    // The flag is reset here so that a later new booking does not show the update
                    // message again.
                    Shared.Instance.IsClientMatterorGLcodeEnabledinEditBooking = false;
                }
                else
                {
                    var Selecteddefaultlanguage = Shared.Instance.User.LanguagePreference.ToLower();
                     
                        // A resource that needs authorisation shows the display name of the
                        // default require-auth status, unless RequestAuthFunctionalityId is set.
                        // If no status in the list matches the id, ConfirmationMessage stays
                        // unset.
                        if (viewModel != null && viewModel.IsAuth && !Shared.Instance.RequestAuthFunctionalityId)
                        {
                            if (Shared.Instance.BookingStatusList != null && Shared.Instance.BookingStatusList.Any())
                            {
                                var requireAuthStatus = Shared.Instance.BookingStatusList.FirstOrDefault(x => x.BookingItemStatusId == Shared.Instance.DefaultRequireAuthStatus);
                                if (requireAuthStatus != null)
                                {
                                    viewModel.ConfirmationMessage = string.Format(MessageConstants.YourBookingIs, requireAuthStatus.LocalDisplayName.ToUpper());
                                }
                            }
                        }
                        else
                        {
                            if (Shared.Instance.BookingStatusList != null && Shared.Instance.BookingStatusList.Any())
                            {
                                // The display name is upper-cased before it is put into the shared
                                // YourBookingIs format, the same as in the require-auth branch.
                                var defaultBookingStatusModel = Shared.Instance.BookingStatusList.FirstOrDefault(x => x.BookingItemStatusId == Shared.Instance.DefaultBookingStatus);
                                if (defaultBookingStatusModel != null)
                                {
                                    viewModel.ConfirmationMessage = string.Format(MessageConstants.YourBookingIs, defaultBookingStatusModel.LocalDisplayName.ToUpper());
                                }
                            }
                        }



                }
                #endregion

                #region Handle Booking Reference Id.
                // The reference number is copied only when it is not empty.
                // TapGestureRecognizer_Tapped copies this value to the clipboard.
                if (resourceDetailViewModel != null && resourceDetailViewModel.Booking != null
                && !String.IsNullOrEmpty(resourceDetailViewModel.Booking.ReferenceNumber))
                {
                    viewModel.BookingReferenceNumber = resourceDetailViewModel.Booking.ReferenceNumber;
                }
                #endregion

                #region Remove the reference of Selected floor plan data for shared instance
                // The floor plan selection is cleared so that the next search does not start from
                // this booking's floor plan.
                if (Shared.Instance.FloorPlanToMobile != null)
                {
                    Shared.Instance.FloorPlanToMobile = null;
                }
                #endregion

                
                #region Event handlers for buttons
                // Home and Home1 both go to the same handler, and each subscription is wrapped in
                // its own SingleClick instance.
                Cancel.Clicked += new SingleClick(Cancel_Clicked).Click;
                Home.Clicked += new SingleClick(Home_Clicked).Click;

                Home1.Clicked += new SingleClick(Home_Clicked).Click;
                #endregion
                // BindingContext is set last, so the bindings see a fully populated view model. If
                // anything above throws, the page is left unbound.
                BindingContext = viewModel;
            }
            catch(Exception ex)
            {
                // Exceptions are logged and not rethrown, so the page is still created even when
                // it is only partly set up.
                Crashes.TrackError(ex);
            }  
            
            #region
            // These resets sit outside the try, so they run whether or not setup succeeded.
            Shared.Instance.IsFPToMobileServices = false;
            Shared.Instance.IsMyBookingsToServices = false;
            Shared.Instance.SelectedAttendeesList = null;
            #endregion
        }
        #region Event Handlers

        /// <summary>
		/// Cancel_Clicked
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private async void Cancel_Clicked(object sender, EventArgs e)
        {
            // Nothing happens unless the user picks YES.
            if (await DisplayAlert(MessageConstants.Alert_Heading, MessageConstants.Cancellation_Confirmation,
                 GeneralConstants.YES, GeneralConstants.NO))
            {
                viewModel.IsBusy = true;

                try
                {
                    // CancelBooking returns a numeric result code. 0 opens the cancellation view,
                    // 7 does nothing more here, and any other code shows a generic error.
                    int cancelBookingResponseCode = await _resourceDetailViewModel.CancelBooking();
                    switch (cancelBookingResponseCode)
                    {
                        case 0:
                            {
                                viewModel.IsBusy = false;
                                // MainPage is replaced rather than pushed, so the user cannot go
                                // back to the booking view of this page.
                                Application.Current.MainPage = new BookingConfirmation(_resourceDetailViewModel, true);

                                break;
                            }
                        case 7:
                            {
                                break;
                            }
                        default:
                            {
                                await DisplayAlert(MessageConstants.Error_Heading, MessageConstants.API_Internal_Error, MessageConstants.Alert_Ok);
                                break;
                            }
                    }

                }
                catch (Exception ex)
                {
                    Crashes.TrackError(ex);
                }  
                
                // This reset runs after every outcome, including a caught exception.
                viewModel.IsBusy = false;
            }
        }


        /// <summary>
		/// Home_Clicked
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Home_Clicked(object sender, EventArgs e)
        {
            PageHelper.RedirectToHome();
        }

        #endregion

        /// <summary>
        /// This method fires when booking reference tapped.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            CrossClipboard.Current.SetText(viewModel.BookingReferenceNumber);
            // The alert is not awaited, so the handler returns as soon as the clipboard is set.
            DisplayAlert(MessageConstants.Alert_Heading, MessageConstants.Booking_RefId_ClipBoard, MessageConstants.Alert_Ok);
        }


        /// <summary>
        /// This method is used to able to user to cancel the booking.
        /// </summary>
        private async Task GetCancelBRESettings()
        {
            // The cancellation settings for the property are fetched first, and then
            // Shared.Instance.CancellationBRESettings is read. This method runs on a thread-pool
            // task started by the constructor.
            try
            {
                //api call for get cancellation bre settings
                await this._resourceDetailViewModel.GetCancellationSettings(_resourceDetailViewModel.Resource.PropertyId);
                // These defaults mean the button is visible when cancellation is allowed with no
                // time limit, which is also the case when a setting is missing.
                bool allowBookingCancellation = true;
                int bookingCancelationTime = 0;
                //if user can override cancel booking then no need to check these setting for cancel 
                if (!Shared.Instance.User.CanOverrideCancelBooking)
                {
                    //check cancellation setting is applied or not.
                    if (Shared.Instance.CancellationBRESettings.Count > 0)
                    {
                        // Settings are found by ControlId. If the setting is missing, cancellation
                        // stays allowed, and a value that cannot be converted throws and ends in
                        // the catch below.
                        var allowBookingCancellationSetting = Shared.Instance.CancellationBRESettings.Where(w => w.ControlId == "rbtnGrpAllowBookingCancellation").FirstOrDefault();
                        if (allowBookingCancellationSetting != null)
                        {
                            allowBookingCancellation = Convert.ToBoolean(allowBookingCancellationSetting.Value);
                        }
                        //get user time zone and convert into user preffered format
                        Shared.Instance.UserSpecificDateTime = DependencyService.Get<IDeviceInfoService>().GetLocalTime(DateTime.UtcNow, Shared.Instance.UserSpecificTimeZone).Item1;
                        // The start time comes from the current SearchCriteria date plus its start
                        // time, not from the Resource.
                        DateTime bookingStartTime = Shared.Instance.SearchCriteria.BookingDate.Add(Shared.Instance.SearchCriteria.StartTime);
                        // check cancel booking setting
                        if (allowBookingCancellation)
                        {
                            var allowBookingCancellationTimeSetting = Shared.Instance.CancellationBRESettings.Where(w => w.ControlId == "txtAllowBookingCancellationBefore").FirstOrDefault();
                            if (allowBookingCancellationTimeSetting != null)
                            {
                                // The value is a number of minutes before the start; it is used
                                // with AddMinutes below.
                                bookingCancelationTime = Convert.ToInt16(allowBookingCancellationTimeSetting.Value);
                            }

                            // Visibility is set on the main thread, as this method runs on a
                            // background task.
                            Device.BeginInvokeOnMainThread(() => {
                                // A limit of zero or less means there is no cutoff, so the button
                                // is shown.
                                if (bookingCancelationTime > 0)
                                {
                                    // Example: a booking at 10:00 with a limit of 30 gives a
                                    // cutoff of 09:30. A user-zone time of 09:15 shows the button,
                                    // while 09:45 hides it; a time of exactly 09:30 still shows
                                    // it.
                                    bookingStartTime = bookingStartTime.AddMinutes(-Convert.ToInt16(bookingCancelationTime));
                                    if (Shared.Instance.UserSpecificDateTime <= bookingStartTime)
                                        viewModel.IsCancelBookingBtnVisible = true;
                                    else
                                        viewModel.IsCancelBookingBtnVisible = false;
                                }
                                else
                                {
                                    viewModel.IsCancelBookingBtnVisible = true;
                                }
                            });

                        }
                        else
                        {
                            // Cancellation is switched off for the property, so the button is
                            // hidden.
                            Device.BeginInvokeOnMainThread(() => viewModel.IsCancelBookingBtnVisible = false);
                        }

                    }
                    else
                    {
                        // No settings are configured for the property, so cancellation is
                        // unrestricted.
                        Device.BeginInvokeOnMainThread(() => viewModel.IsCancelBookingBtnVisible = true);
                    }
                }
                else
                {
                    // A user with CanOverrideCancelBooking can always cancel, so the settings are
                    // fetched but not checked.
                    Device.BeginInvokeOnMainThread(() => viewModel.IsCancelBookingBtnVisible = true);
                }
            }
            catch (Exception ex)
            {
                // Failures from the API call, the conversions or any null shared data are logged,
                // and IsCancelBookingBtnVisible keeps whatever value it had before.
                Crashes.TrackError(ex);
            }
        }
    }
}
