/*
 * Handles the actions a user can take from a booking's detail page: cancelling, checking in or
 * out, copying the reference number, opening the floor plan and adding services, and it redraws
 * the attendee and add-on lists whenever their binding context changes. Several handlers share one
 * version gate: if Shared.Instance.WebAppVersion is set and is at least AppVersion_V9100, the
 * current time and the comparison field depend on the time-zone settings. Otherwise the older rule
 * applies. State moves through the _resourceDetailViewModel and the Shared.Instance singleton.
 * BindingMybookingsToFloorPlanData must run before btnViewFloorPlan_Clicked, because it stores the
 * MyBookingsToFloorPlan data that the iOS floor plan URL reads.
 */
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using ELBEREN.Contracts;
using ELBEREN.Models;
using ELBEREN.Models.Booking;
using ELBEREN.Models.Scan;
using ELBEREN.Utilities;
using ELBEREN.ViewModels;
using Plugin.Clipboard;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using TimeZoneConverter;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Version = System.Version;

namespace ELBEREN.Views
{
    public partial class BookingDetails : ContentPage
    {
        /// <summary>
        /// Cancels the booking after three gates. An ended booking is refused unless the property's
        /// cancellation settings allow it. A booking with Multi above 1 goes to a popup instead. A
        /// single booking needs the user's yes before CancelBooking runs, and its result code picks
        /// the next screen.
        /// </summary>
        private async void CancelBooking_Clicked(object sender, EventArgs e)
        {
            try
            {
                // If WebAppVersion is blank, no conversion happens and the raw UTC time is
                // compared with the item's end time below.
                DateTime currentDateTime = DateTime.UtcNow;

                if (!string.IsNullOrWhiteSpace(Shared.Instance.WebAppVersion))
                {
                    // new Version throws on a string that is not a valid version; that lands in
                    // the catch at the end, where it is tracked and no message is shown.
                    if (new Version(Shared.Instance.WebAppVersion) >= new Version(GeneralConstants.AppVersion_V9100))
                    {
                        // On newer web apps, IsTimeZoneCheck picks the user's own zone; otherwise
                        // the selected property's zone is used. Item1 is the converted time from
                        // the tuple that GetLocalTime returns.
                        if (Shared.Instance.IsTimeZoneCheck)
                            currentDateTime = DependencyService.Get<IDeviceInfoService>().GetLocalTime(DateTime.UtcNow, Shared.Instance.UserSpecificTimeZone).Item1;
                        else
                            currentDateTime = DependencyService.Get<IDeviceInfoService>().GetLocalTime(DateTime.UtcNow, Shared.Instance.SelectedPropertyTimeZoneId).Item1;
                    }
                    else
                    {
                        // Older web apps always convert to the user's own zone.
                        currentDateTime = DependencyService.Get<IDeviceInfoService>().GetLocalTime(DateTime.UtcNow, Shared.Instance.UserSpecificTimeZone).Item1;
                    }
                }


                // A fresh Booking holds only the id and reference number copied from ResourceItem,
                // set before CancelBooking is called.
                _resourceDetailViewModel.Booking = new Booking();
                _resourceDetailViewModel.Resource = new Resource();

                _resourceDetailViewModel.Booking.BookingId = _resourceDetailViewModel.ResourceItem.BookingId;
                _resourceDetailViewModel.Booking.ReferenceNumber = _resourceDetailViewModel.ResourceItem.RefrenceNumber;

                _resourceDetailViewModel.Resource = _resourceDetailViewModel.ResourceItem;

                // The ternary covers the whole version test: newer web apps compare
                // ForcheckingPastEndDateTime, and older or unknown ones compare EndDateTime.
                // Because of &&, GetCancellationSettings is awaited only for a booking that has
                // already ended. Example: end 10:00, now 10:05, settings false → the past-booking
                // alert is shown and nothing is cancelled.
                if ((!string.IsNullOrWhiteSpace(Shared.Instance.WebAppVersion) && new Version(Shared.Instance.WebAppVersion) >= new Version(GeneralConstants.AppVersion_V9100) ? _resourceDetailViewModel.ResourceItem.ForcheckingPastEndDateTime <= currentDateTime : _resourceDetailViewModel.ResourceItem.EndDateTime <= currentDateTime) &&
                    !await _resourceDetailViewModel.GetCancellationSettings(_resourceDetailViewModel.ResourceItem.PropertyId))
                {
                    await DisplayAlert(MessageConstants.Alert_Heading, MessageConstants.PastBooking_Cancellation, MessageConstants.Alert_Ok);
                    return;
                }

                // The flag is set before the popup is pushed, so OnBackButtonPressed already
                // swallows the hardware back button while the popup is open.
                if (_resourceDetailViewModel.ResourceItem.Multi > 1)
                {
                    _resourceDetailViewModel.IsMultiBookingCancelPopupActive = true;
                    await PopupNavigation.Instance.PushAsync(new MultiBookingCancelPopup(_resourceDetailViewModel), true);
                    return;
                }

                // Choosing No leaves the page untouched and never sets IsBusy.
                bool YesButtonSelected = await DisplayAlert(MessageConstants.Alert_Heading, MessageConstants.Cancellation_Confirmation, MessageConstants.Alert_Yes, MessageConstants.Alert_No);
                if (YesButtonSelected)
                {
                    _resourceDetailViewModel.IsBusy = true;
                    int returnValue = await _resourceDetailViewModel.CancelBooking();

                    switch (returnValue)
                    {
                        // RecordCreated is the only success code; it replaces the whole page with
                        // the confirmation.
                        case ((int)ErrorCodes.RecordCreated):
                            {
                                _resourceDetailViewModel.IsBusy = false;
                                if (!string.IsNullOrWhiteSpace(Shared.Instance.WebAppVersion))
                                {
                                    // Only on newer web apps, and only when the booking's
                                    // TimeZoneGMT differs from the user's zone and IsTimeZoneCheck
                                    // is off, the property's start and end times are copied onto
                                    // Resource before the confirmation page gets it.
                                    if (new Version(Shared.Instance.WebAppVersion) >= new Version(GeneralConstants.AppVersion_V9100) &&
                                        _resourceDetailViewModel.ResourceItem.TimeZoneGMT != Shared.Instance.UserSpecificTimeZone &&
                                        !Shared.Instance.IsTimeZoneCheck)
                                    {
                                        _resourceDetailViewModel.Resource.StartTimeUpdated = Shared.Instance.SelectedPropertyStartTime;
                                        _resourceDetailViewModel.Resource.EndTimeUpdated = Shared.Instance.SelectedPropertyEndTime;
                                    }
                                }
                                // Assigning MainPage makes the confirmation the new root instead
                                // of pushing it onto this page's stack.
                                Application.Current.MainPage = new BookingConfirmation(_resourceDetailViewModel, true);
                            }
                            break;
                        // An outdated booking shows no message here; it only falls through to
                        // clearing IsBusy.
                        case ((int)ErrorCodes.OutDatedbooking):
                            break;
                        // Every other code, including failures, gets the generic internal-error
                        // alert.
                        default:
                            {
                                await DisplayAlert(MessageConstants.Error_Heading, MessageConstants.API_Internal_Error, MessageConstants.Alert_Ok);
                            }
                            break;
                    }
                    _resourceDetailViewModel.IsBusy = false;

                }
            }
            catch (Exception ex)
            {
                // Any exception ends the flow silently for the user: it is reported to App Center
                // and the busy indicator is cleared.
                Crashes.TrackError(ex);
                _resourceDetailViewModel.IsBusy = false;
            }
        }


        /// <summary>
        /// Returning true consumes the back press while the multi-booking cancel popup is active.
        /// Otherwise the default navigation runs, as it also does when the view model is null.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            if (_resourceDetailViewModel != null && _resourceDetailViewModel.IsMultiBookingCancelPopupActive)
            {
                return true;
            }
            return base.OnBackButtonPressed();
        }

        /// <summary>
        /// Rebuilds the attendee list from scratch on each binding-context change; clearing first
        /// keeps a rebind from duplicating rows. A context that is not a List&lt;AttendeeItems&gt;
        /// gives null from the cast and leaves the layout empty.
        /// </summary>
        private void Attendees_BindingContextChanged(object sender, EventArgs e)
        {
            try
            {
                StackLayout stackLayout = (StackLayout)sender;
                stackLayout.Children.Clear();

                List<AttendeeItems> lstAttendees = stackLayout.BindingContext as List<AttendeeItems>;

                if (lstAttendees != null && lstAttendees.Count > 0)
                {
                    StackLayout stackAttendees = new StackLayout
                    {
                        Padding = new Thickness(10, 0, 0, 0)
                    };

                    // Rows are sorted by Name, each one indented inside a horizontal row.
                    foreach (var item in lstAttendees.OrderBy(a => a.Name))
                    {
                        StackLayout stackLayoutInner = new StackLayout
                        {
                            Padding = new Thickness(10, 0, 0, 0),
                            Orientation = StackOrientation.Horizontal
                        };
                        // The match is exact and case-sensitive; only "Host" gets brackets. A host
                        // with no email becomes three labels: "[", the name and "]".
                        if (item.BookingRole == "Host")
                        {
                            stackLayoutInner.Children.Add(new Label
                            {
                                Text = "[",
                                Style = (Style)this.labelStyle
                            });
                            // The email is added in parentheses only when it is not blank, so the
                            // label reads "Name (email)" or just "Name".
                            stackLayoutInner.Children.Add(new Label
                            {
                                Text = (string.IsNullOrWhiteSpace(item.EmailAddress) ? item.Name : item.Name + " (" + item.EmailAddress + ")"),
                                Style = (Style)this.labelStyle,
                                LineBreakMode = LineBreakMode.WordWrap
                            });
                            stackLayoutInner.Children.Add(new Label
                            {
                                Text = "]",
                                Style = (Style)this.labelStyle
                            });
                        }
                        else
                        {
                            stackLayoutInner.Children.Add(new Label
                            {
                                Text = (string.IsNullOrWhiteSpace(item.EmailAddress) ? item.Name : item.Name + " (" + item.EmailAddress + ")"),
                                Style = (Style)this.labelStyle,
                                LineBreakMode = LineBreakMode.WordWrap
                            });
                        }

                        stackAttendees.Children.Add(stackLayoutInner);

                    }

                    stackLayout.Children.Add(stackAttendees);
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Rebuilds the add-on list on each binding-context change, grouped by ResourceTypeName.
        /// Each group shows a type heading, then one row per add-on with the name on the left and
        /// the quantity right-aligned. A context that is not a List&lt;AddOn&gt; leaves the layout
        /// empty.
        /// </summary>
        private void Addons_BindingContextChanged(object sender, EventArgs e)
        {
            try
            {
                StackLayout stackLayout = (StackLayout)sender;
                stackLayout.Children.Clear();

                List<AddOn> lstAddons = stackLayout.BindingContext as List<AddOn>;

                if (lstAddons != null && lstAddons.Count > 0)
                {
                    // LINQ grouping keeps the order in which each type first appears. Example:
                    // Coffee(Catering), Projector(AV), Tea(Catering) gives Catering with Coffee
                    // and Tea, then AV with Projector.
                    var lstGroupedAddons = from g in lstAddons
                                           group g by g.ResourceTypeName into groupedAddons
                                           select new
                                           {
                                               keyVal = groupedAddons.Key,
                                               addonList = groupedAddons.ToList()
                                           };

                    StackLayout bodyStack = new StackLayout
                    {
                        Padding = new Thickness(10, 0, 0, 0)
                    };
                    foreach (var obj in lstGroupedAddons)
                    {
                        // The group heading label has no style applied, unlike the rows beneath
                        // it.
                        bodyStack.Children.Add(new Label { Text = obj.keyVal });
                        StackLayout addonsTypeStackLayout = new StackLayout();
                        // The right padding of 20 keeps the right-aligned quantities off the edge.
                        addonsTypeStackLayout.Padding = new Thickness(10, 0, 20, 0);
                        addonsTypeStackLayout.HorizontalOptions = LayoutOptions.FillAndExpand;
                        foreach (var item in obj.addonList)
                        {
                            StackLayout stackLayoutInner = new StackLayout
                            {
                                Padding = new Thickness(10, 0, 0, 0),
                                Orientation = StackOrientation.Horizontal,
                                HorizontalOptions = LayoutOptions.FillAndExpand
                            };

                            stackLayoutInner.Children.Add(new Label
                            {
                                Text = item.ResourceName,
                                Style = (Style)this.labelStyle,
                                HorizontalOptions = LayoutOptions.FillAndExpand
                            });

                            stackLayoutInner.Children.Add(new Label
                            {
                                Text = Convert.ToString(item.ResourceQuantity),
                                Style = (Style)this.labelStyleRightAlign
                            });

                            addonsTypeStackLayout.Children.Add(stackLayoutInner);
                        }
                        bodyStack.Children.Add(addonsTypeStackLayout);
                    }
                    stackLayout.Children.Add(bodyStack);
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Copies the booking reference to the clipboard. The alert is not awaited, so the handler
        /// returns while it is still showing.
        /// </summary>
        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            CrossClipboard.Current.SetText(_resourceDetailViewModel.ResourceItem.RefrenceNumber);
            DisplayAlert(MessageConstants.Alert_Heading, MessageConstants.Booking_RefId_ClipBoard, MessageConstants.Alert_Ok);
        }
        /// <summary>
        /// Checks the booking item in through a ScanViewModel taken from the service locator. On
        /// NoError it swaps MainPage for the scan confirmation page.
        /// </summary>
        private async void btnCheckIn_Clicked(object sender, EventArgs e)
        {
            _resourceDetailViewModel.IsBusy = true;
            try
            {
                _scanViewModel = CommonServiceLocator.ServiceLocator.Current.GetInstance<ScanViewModel>();

                _scanViewModel.Resource = _resourceDetailViewModel.ResourceItem;
                // Despite its name, error_CHECKEDIN holds the whole response; its ErrorCode
                // decides the branch.
                CheckInCheckOutResponse error_CHECKEDIN = await _scanViewModel.CheckIn(_resourceDetailViewModel.ResourceItem.BookingItemId);

                if (error_CHECKEDIN.ErrorCode == CheckInCheckOutResponseTypeEnum.NoError)
                {
                    if (!string.IsNullOrWhiteSpace(Shared.Instance.WebAppVersion))
                    {
                        // Same time-zone rule as in cancellation: property times replace the
                        // resource's times only on newer web apps, with IsTimeZoneCheck off and a
                        // booking zone that differs from the user's.
                        if (new Version(Shared.Instance.WebAppVersion) >= new Version(GeneralConstants.AppVersion_V9100) &&
                            !Shared.Instance.IsTimeZoneCheck &&
                            _resourceDetailViewModel.ResourceItem.TimeZoneGMT != Shared.Instance.UserSpecificTimeZone)
                        {
                            _scanViewModel.Resource.StartTimeUpdated = Shared.Instance.SelectedPropertyStartTime;
                            _scanViewModel.Resource.EndTimeUpdated = Shared.Instance.SelectedPropertyEndTime;
                        }
                    }
                    Application.Current.MainPage = new ScanConfirmation(_scanViewModel, MessageConstants.Scan_CheckIn_Success);
                }
                else
                {
                    // Any code other than NoError is passed to the shared error-code
                    // handler, and the user stays on this page.
                    CheckInCheckOutResponseErrorCodes(error_CHECKEDIN);
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                _resourceDetailViewModel.IsBusy = false;
            }

            // IsBusy is cleared after both the success and error paths; the catch also clears it
            // before reaching here.
            _resourceDetailViewModel.IsBusy = false;
        }

        /// <summary>
        /// Same flow as check-in, but it calls CheckOut and passes the check-out success message to
        /// ScanConfirmation.
        /// </summary>
        private async void btnCheckOut_Clicked(object sender, EventArgs e)
        {
            _resourceDetailViewModel.IsBusy = true;
            try
            {
                _scanViewModel = CommonServiceLocator.ServiceLocator.Current.GetInstance<ScanViewModel>();

                _scanViewModel.Resource = _resourceDetailViewModel.ResourceItem;
                CheckInCheckOutResponse error_CHECKEDIN = await _scanViewModel.CheckOut(_resourceDetailViewModel.ResourceItem.BookingItemId);

                if (error_CHECKEDIN.ErrorCode == CheckInCheckOutResponseTypeEnum.NoError)
                {
                    if (!string.IsNullOrWhiteSpace(Shared.Instance.WebAppVersion))
                    {
                        if (new Version(Shared.Instance.WebAppVersion) >= new Version(GeneralConstants.AppVersion_V9100) &&
                            !Shared.Instance.IsTimeZoneCheck &&
                            _resourceDetailViewModel.ResourceItem.TimeZoneGMT != Shared.Instance.UserSpecificTimeZone)
                        {
                            _scanViewModel.Resource.StartTimeUpdated = Shared.Instance.SelectedPropertyStartTime;
                            _scanViewModel.Resource.EndTimeUpdated = Shared.Instance.SelectedPropertyEndTime;
                        }
                    }

                    Application.Current.MainPage = new ScanConfirmation(_scanViewModel, MessageConstants.Scan_CheckOut_Success);
                }
                else
                {
                    CheckInCheckOutResponseErrorCodes(error_CHECKEDIN);
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                _resourceDetailViewModel.IsBusy = false;
            }

            _resourceDetailViewModel.IsBusy = false;
        }

        /// <summary>
        /// Opens the floor plan for this booking. It first parks the edit-booking state in the
        /// Temp* fields, then resets the live fields so the floor plan does not start in edit mode.
        /// </summary>
        private async void btnViewFloorPlan_Clicked(object sender, EventArgs e)
        {
            _resourceDetailViewModel.IsBusy = true;
            try
            {
                // The Temp* copies must be taken before the resets below, or the values would be
                // lost.
                Shared.Instance.TempEditSelectedAddonsData = Shared.Instance.EditSelectedAddonsData;
                Shared.Instance.TempIsEditBooking = Shared.Instance.IsEditBooking;
                Shared.Instance.TempIsClientMatterorGLcodeEnabledinEditBooking = Shared.Instance.IsClientMatterorGLcodeEnabledinEditBooking;
                Shared.Instance.TempSelectedResourceBookingId = Shared.Instance.SelectedResourceBookingId;
                Shared.Instance.TempSelectedResourceBookingTypeId = Shared.Instance.SelectedResourceBookingTypeId;
                Shared.Instance.TempEditBookingTitle = Shared.Instance.EditBookingTitle;
                Shared.Instance.TempEditBookingNotes = Shared.Instance.EditBookingNotes;
                Shared.Instance.EditSelectedAddonsData = null;
                Shared.Instance.IsEditBooking = false;
                Shared.Instance.IsClientMatterorGLcodeEnabledinEditBooking = false;
                Shared.Instance.SelectedResourceBookingId = string.Empty;
                Shared.Instance.SelectedResourceBookingTypeId = string.Empty;
                Shared.Instance.EditBookingTitle = string.Empty;
                Shared.Instance.EditBookingNotes = string.Empty;
                // FloorPlanToMobile is cleared so no earlier floor-plan data is carried into this
                // visit.
                Shared.Instance.FloorPlanToMobile = null;

                // Only on iOS against an API URL containing ".local" does the floor plan open in a
                // platform web view. Every other case pushes the native FloorPlan page. This path
                // reads MyBookingsToFloorPlan, and if that is null the property access throws into
                // the catch.
                if (Device.OS == TargetPlatform.iOS)
                {
                    if (Shared.Instance.ApiUrl.Contains(".local"))
                    {
                        string displayName = Shared.Instance.User.DisplayName;
                        // Spaces become '@' for the UserName query value; only the older URL below
                        // uses it.
                        displayName = displayName.Replace(' ', '@');
                        // At Currentversion of at least BaseVersion6733, the URL carries only the
                        // user id and booking fields. Below it, the URL also carries role, name,
                        // email, property and language.
                        if (Currentversion >= BaseVersion6733)
                        {
                            // BookedDate is formatted as year-month-day with no time part.
                            string fpUrl_New = AppSettingHelper.GetGlobalSettingValueByKey("Mobile_FloorPlanWebApplicationURL") + "?AppUserId=" + Shared.Instance.User.AppUserId + "&Source=mobile&Functionality=mybookingstofp&BookingId=" + Shared.Instance.MyBookingsToFloorPlan.BookingId + "&ResourceId=" + Shared.Instance.MyBookingsToFloorPlan.ResourceId + "&BookedDate=" + Shared.Instance.MyBookingsToFloorPlan.BookingDate.ToString("yyyy-MM-dd");
                            DependencyService.Get<IDeviceInfoService>().LoadWebView(fpUrl_New);
                        }
                        else
                        {
                            string fpUrl_old = AppSettingHelper.GetGlobalSettingValueByKey("Mobile_FloorPlanWebApplicationURL") + "?roleID=" + Shared.Instance.User.RoleId + "&AppUserId=" + Shared.Instance.User.AppUserId + "&UserName=" + displayName + "&Useremail=" + Shared.Instance.User.EmailAddress + "&PrimaryPropertyID=" + Shared.Instance.User.PrimaryPropertyId + "&Source=mobile" + "&Functionality=mybookingstofp&Language=" + Shared.Instance.UserPrefLanguage + "&BookingId=" + Shared.Instance.MyBookingsToFloorPlan.BookingId + "&ResourceId=" + Shared.Instance.MyBookingsToFloorPlan.ResourceId + "&BookedDate=" + Shared.Instance.MyBookingsToFloorPlan.BookingDate.ToString("yyyy-MM-dd");
                            DependencyService.Get<IDeviceInfoService>().LoadWebView(fpUrl_old);
                        }
                    }
                    else
                    {
                        // FloorPlan is pushed onto this page's navigation stack, so back returns
                        // here.
                        await Navigation.PushAsync(new FloorPlan(false, true));
                    }

                }
                else
                {
                    await Navigation.PushAsync(new FloorPlan(false, true));
                }

            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                _resourceDetailViewModel.IsBusy = false;
            }

            // Whichever branch ran, the busy indicator ends here.
            _resourceDetailViewModel.IsBusy = false;
        }

        /// <summary>
        /// Starts the add-services flow by handing the current booking item to SetSearchCriteria.
        /// </summary>
        private async void btnAddServices_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Busy is set here and is cleared in this handler only on error.
                _resourceDetailViewModel.IsBusy = true;
                await SetSearchCriteria(_resourceDetailViewModel.ResourceItem);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                _resourceDetailViewModel.IsBusy = false;
            }
        }

        /// <summary>
        /// Shows the floor plan button only for a booking that has not ended, when Currentversion
        /// is at least Basicversion and the resource is placed on an enabled floor plan. In that
        /// case it stores the booking, resource and date that btnViewFloorPlan_Clicked reads later.
        /// </summary>
        public void BindingMybookingsToFloorPlanData(ResourceItem resourceDetails)
        {
            DateTime currentDateTime = DateTime.UtcNow;

            if (!string.IsNullOrWhiteSpace(Shared.Instance.WebAppVersion))
            {
                if (new Version(Shared.Instance.WebAppVersion) >= new Version(GeneralConstants.AppVersion_V9100))
                {
                    // Unlike cancellation, the non-check branch here converts to the booking's own
                    // TimeZoneGMT instead of the selected property's zone.
                    if (Shared.Instance.IsTimeZoneCheck)
                        currentDateTime = DependencyService.Get<IDeviceInfoService>().GetLocalTime(DateTime.UtcNow, Shared.Instance.UserSpecificTimeZone).Item1;
                    else
                        currentDateTime = DependencyService.Get<IDeviceInfoService>().GetLocalTime(DateTime.UtcNow, resourceDetails.TimeZoneGMT).Item1;
                }
                else
                {
                    currentDateTime = DependencyService.Get<IDeviceInfoService>().GetLocalTime(DateTime.UtcNow, Shared.Instance.UserSpecificTimeZone).Item1;
                }
            }


            // The negation keeps only bookings whose end time is still after the current time,
            // using the same version-dependent field as cancellation.
            if (!(!string.IsNullOrWhiteSpace(Shared.Instance.WebAppVersion) && new Version(Shared.Instance.WebAppVersion) >= new Version(GeneralConstants.AppVersion_V9100) ? _resourceDetailViewModel.ResourceItem.ForcheckingPastEndDateTime <= currentDateTime : _resourceDetailViewModel.ResourceItem.EndDateTime <= currentDateTime)
                && Currentversion >= Basicversion)
            {

                // A zero on either axis counts as not placed; for example (120, 0) leaves the
                // button as it was. This method only ever turns the button on.
                if (resourceDetails.IsFloorPlanEnabled && resourceDetails.FloorPlanXCoordinate != 0 && resourceDetails.FloorPlanYCoordinate != 0)
                {
                    btnViewFloorPlan.IsVisible = true;
                    // The language is stored here because the older iOS floor plan URL sends
                    // UserPrefLanguage.
                    Shared.Instance.UserPrefLanguage = _resourceDetailViewModel.GetCultureForFloorPlan();
                    MyBookingsToFloorPlan myBookingsToFloorPlan = new MyBookingsToFloorPlan
                    {
                        ResourceId = resourceDetails.ResourceId,
                        BookingId = resourceDetails.BookingId,
                        BookingDate = resourceDetails.BookingDate,
                    };
                    // Replacing the shared object means the latest bound booking is what the floor
                    // plan button opens.
                    Shared.Instance.MyBookingsToFloorPlan = myBookingsToFloorPlan;
                }

            }
        }
    }
}
