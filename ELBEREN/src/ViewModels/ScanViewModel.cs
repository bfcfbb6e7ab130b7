/*
 * Wraps the app's REST calls for a scanned resource: looking it up by scan code, checking in and
 * out, creating and extending bookings, checking time-frame restrictions, and checking Exchange
 * free/busy overlap. Requests go through the injected IApiHelper, and most methods set IsBusy
 * around the call. Any exception is reported to App Center and swallowed, so callers get a
 * default, empty or false result instead. State is shared through the Shared.Instance singleton
 * (user, resource type ID, time zones) and the Resource property. ScanResourceForCheckInCheckOut
 * stores the resource type ID that the restriction checks read later, and Resource must be set
 * before the time-based checks run.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ZXing.Common;
using System.Linq;
using Newtonsoft.Json;
using CommonServiceLocator;
using Xamarin.Forms;
using ELBEREN.Contracts;
using ELBEREN.Models;
using ELBEREN.Models.Booking;
using ELBEREN.Models.ExchangeResource;
using ELBEREN.Models.ResourceDetail;
using ELBEREN.Models.Scan;
using ELBEREN.Services;
using ELBEREN.Utilities;
using Version = System.Version;

namespace ELBEREN.ViewModels
{
    public class ScanViewModel : BaseViewModel
    {
        /// <summary>
        /// Sent as the ClientId field with the scan, check-in, check-out, extend and create-booking
        /// requests.
        /// </summary>
        const string ApiClientId = "00000000-0000-0000-0000-000000000000";

        int _intervalTime;
        /// <summary>
        /// Backing field for IsFreeBusyCalled, which is true only while
        /// CheckFreeBusyForExchangeResource is running.
        /// </summary>
        bool isFreeBusyCalled = false;
        public string BookingDateLongFormat { get; set; }

        #region Properties

        public string PageTitleText => GeneralConstants.CAP_DETAILS;

        public string ResourceReqAuthText => $"**{GeneralConstants.RESOURCE_REQ_AUTH}";

        public string OverviewText => GeneralConstants.OVERVIEW;

        public string FeaturesText => GeneralConstants.FEATURES;

        public string CheckoutText => GeneralConstants.CHECKOUT;

        public string IntervalText => GeneralConstants.BookingEndTime;

        public string BookThisRoomText => GeneralConstants.BOOK_THIS_ROOM.ToUpper();

        public string CheckInText => GeneralConstants.CHECKIN;

        public string ExtendText => GeneralConstants.EXTEND;

        /// <summary>
        /// Reads Resource on every get, so Resource must be assigned before a view binds to this
        /// text.
        /// </summary>
        public string CapacityText => GeneralConstants.CAPACITY + ": " + Resource.Capacity;

        public string ExtendHoursText => GeneralConstants.ExtendHours;

        public string IntervalHRs => GeneralConstants.INTERVALHRS;

        public string IntervalHR => GeneralConstants.INTERVALHR;

        public string CheckingExchangeResource => GeneralConstants.CheckingExchangeResource;

        public string MyTimeText => GeneralConstants.MyTimeText;

        public string PropertyTimeText => GeneralConstants.SelectedPropertyTimeText;

        public string PropertyId { get; set; }

        #endregion


        public string BookingReferenceNumber { get; set; }
        /// <summary>
        /// Holds the raw result of the most recent free/busy query, replaced on each call to
        /// CheckFreeBusyForExchangeResource.
        /// </summary>
        public List<FreeBusyInformationResponse> freeBusyInfo { get; set; }

        #region Constructor

        /// <summary>
        /// All network calls in this class go through this helper.
        /// </summary>
        public ScanViewModel(IApiHelper apiHelper)
        {
            _client = apiHelper;
        }

        #endregion

        #region Properties

        public string ScanCode { get; set; }

        public string ScanResponsePropertyId { get; set; }
        /// <summary>
        /// Raises a change notification on every set, even when the value is unchanged.
        /// </summary>
        public int IntervalTime
        {
            get => _intervalTime;
            set
            {
                _intervalTime = value;
                OnPropertyChanged("IntervalTime");
            }
        }

        /// <summary>
        /// The booking being worked on. CapacityText, ValidateTimeFrameRestriction and
        /// CheckFreeBusyForExchangeResource read its BookingDate, StartTime, EndTime and Capacity.
        /// </summary>
        public ResourceItem Resource { get; set; }

        public string ExchangeMailId { get; set; }

        public string ExchangeConfigurationName { get; set; }

        /// <summary>
        /// Raises a change notification so the view can show a checking state during the free/busy
        /// query.
        /// </summary>
        public bool IsFreeBusyCalled
        {
            get => isFreeBusyCalled;
            set
            {
                isFreeBusyCalled = value;
                OnPropertyChanged("IsFreeBusyCalled");
            }
        }

        #endregion
        /// <summary>
        /// Sends a GET for the property's info list and takes TimeZoneGMT from its first entry. An
        /// empty list also gives null.
        /// </summary>
        public async Task<string> GetTimeZone(string PropertyID)
        {
            IsBusy = true;
            List<PrimaryPropertyDetails> propertyResult = new List<PrimaryPropertyDetails>();
            try
            {
                // A failed request leaves propertyResult empty, and the method then returns null.
                propertyResult = await _client.GetJsonAsync<List<PrimaryPropertyDetails>>(String.Format((string.Concat("/api/PropertyInfo/" + PropertyID)))).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }
            IsBusy = false;
            return propertyResult?.FirstOrDefault()?.TimeZoneGMT;
        }
        /// <summary>
        /// Fetches the resource by ID and maps the first returned record onto a new ResourceItem.
        /// It never returns null: a missing record or a failure gives a ResourceItem with only its
        /// default values.
        /// </summary>
        public async Task<ResourceItem> GetResourceDetail(string resourceID)
        {
            IsBusy = true;
            ResourceItem resource = new ResourceItem();
            try
            {
             
              // The server returns a list. Only the first element is used, and an empty list
              // leaves response null.
              ResourceDetailResponse response = (await _client.PostJsonAsync<object, List<ResourceDetailResponse>>("/api/Resource", new
              {
              ResourceId = resourceID
              }).ConfigureAwait(false))
              .FirstOrDefault();

              if (response != null)
              {
              resource.ResourceName = response.Name;
              resource.ResourceId = response.ResourceId;
              resource.ResourceTypeId = response.ResourceTypeId;
              resource.ImageFileUrl = response.ImageFileUrl;
              resource.Floor = response.AreaName;
              resource.PropertyName = response.PropertyName;
              resource.ResourceDescription = response.Notes;
              resource.ImageFileUrl = response.ImageFileUrl;
              resource.ScanCode = response.ScanCode;
              resource.PropertyId = response.PropertyId;

              // FeatureIcons is set only when the response has at least one icon entry; otherwise
              // it keeps ResourceItem's default.
              if (response.ResourceFeatureIconResources != null && response.ResourceFeatureIconResources.Count > 0)
              {
              resource.FeatureIcons = response.ResourceFeatureIconResources.Select(s =>
              new FeatureIcon
              {
              FeatureIconName = s.ResourceFeatureIcon.FeatureIconName,
              ImageFileUrl = s.ResourceFeatureIcon.ImageFileUrl,
              ToolTip = s.ResourceFeatureIcon.ToolTip,
              ResourceFeatureMaterialIconName = s.ResourceFeatureIcon.ResourceFeatureMaterialIconName
              }).ToList();
              }

              if (response.ResourceAttributes != null)
              {
              // Picks the attribute whose type ID matches this fixed GUID. If there is no such
              // attribute, the value is null.
              string maxCapacityAttributeValue = response.ResourceAttributes.FirstOrDefault(r => r.ResourceTypeAttribute.AttributeTypeID == "c6fbcec1-08e0-46d9-b363-bad92701678f")?.AttributeValue;

              // A missing attribute gives a MaxCapacity of "1". If ResourceAttributes itself is
              // null, MaxCapacity is left unset.
              if (maxCapacityAttributeValue == null)
              {
              resource.MaxCapacity = "1";
              }

              // The value must contain a colon. For example, "1:8" splits into {"1","8"}, giving
              // "8", and "1:8:9" also gives "8". A value without a colon, or a blank one, leaves
              // MaxCapacity unset.
              if (!string.IsNullOrWhiteSpace(maxCapacityAttributeValue) && maxCapacityAttributeValue.Contains(":"))
              {
              var capacityArray = maxCapacityAttributeValue.Split(':');
              if (capacityArray.Length != 0)
              {
              // Contains(":") guarantees at least two parts, so index 1 is present.
              resource.MaxCapacity = capacityArray[1];
              }
              }
              }
              }

            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }
            IsBusy = false;
            // On failure, this still returns the partly or wholly empty item built above.
            return resource;
        }

        /// <summary>
        /// Get the resource details
        /// </summary>
        /// <param name="barcodeValue"></param>
        /// <returns></returns>
        public async Task<ScanResponse> ScanResourceForCheckInCheckOut(string barcodeValue)
        {
            IsBusy = true;
            ScanResponse scanResponse = new ScanResponse();
            // For a null, empty or whitespace code, no request is sent and a new empty
            // ScanResponse is returned. If the request throws, that same empty instance is
            // returned.
            if (!string.IsNullOrEmpty(barcodeValue) && !string.IsNullOrWhiteSpace(barcodeValue))
            {
                try
                {
                    scanResponse = await _client.PostJsonAsync<object, ScanResponse>("/api/Booking/ScanResourceForCheckInCheckout", new
                    {
                        ScanCode = barcodeValue,
                        AppUserId = Shared.Instance.User.AppUserId,
                        LanguagePreference = Shared.Instance.User.LanguagePreference,
                        ClientId = ApiClientId
                    }).ConfigureAwait(false); 
                    // Stores the scanned resource's type ID in the shared singleton, where
                    // ValidateTimeFrameRestriction and GetTimeFrameRestrictionForScanResource read
                    // it. A blank ID leaves the earlier value in place.
                    if(scanResponse != null && scanResponse.ResourceLite != null && !string.IsNullOrEmpty(scanResponse.ResourceLite.ResourceTypeId) && !string.IsNullOrWhiteSpace(scanResponse.ResourceLite.ResourceTypeId))
                    {
                        Shared.Instance.ResourceTypeId = scanResponse.ResourceLite.ResourceTypeId;
                    }
                }
                catch (Exception ex)
                {
                    Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                }
            }
            IsBusy = false;
            return scanResponse;
        }

        /// <summary>
        /// Getting all resource types for property
        /// </summary>
        /// <param name="propertyID"></param>
        /// <returns></returns>
        public async Task<List<ResourceType>> GetAllowParticipants(string propertyID)
        {
            IsBusy = true;
            List<ResourceType> resourceTypeResponse = new List<ResourceType>();

            try
            {
                // Sends the property ID with the current user's role and language. The result is
                // whatever list the server returns; on failure it stays the empty list created
                // above.
                resourceTypeResponse = await _client.PostJsonAsync<object, List<ResourceType>>("/api/ResourceType/GetResourceTypeListByPropertyIdRoleId", new
                {
                    PropertyId = propertyID,
                    RoleId = Shared.Instance.User.RoleId,
                    LanguagePreference = Shared.Instance.User.LanguagePreference
                }).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }
            finally
            {
                // The finally block clears IsBusy whether the request succeeded or threw.
                IsBusy = false;
            }
            return resourceTypeResponse;
        }

        /// <summary>
        /// Update the check in of bookings
        /// </summary>
        /// <param name="bookingItemId"></param>
        /// <returns></returns>
        public async Task<CheckInCheckOutResponse> CheckIn(string bookingItemId)
        {
            IsBusy = true;
            CheckInCheckOutResponse resourceResult = new CheckInCheckOutResponse();
            try
            {
                // Posts the booking item with the current user. A thrown exception leaves the
                // empty response object created above as the result.
                resourceResult = await _client.PostJsonAsync<object, CheckInCheckOutResponse>("/api/Booking/CheckIn", new
                {
                    BookingItemId = bookingItemId,
                    AppUserId = Shared.Instance.User.AppUserId,
                    ClientId = ApiClientId
                }).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }
            IsBusy = false;
            return resourceResult;
        }

        /// <summary>
        /// Update the Checkout of bookings
        /// </summary>
        /// <param name="bookingItemId"></param>
        /// <returns></returns>
        public async Task<CheckInCheckOutResponse> CheckOut(string bookingItemId)
        {
            IsBusy = true;
            CheckInCheckOutResponse resourceResult = new CheckInCheckOutResponse();
            try
            {
                // Same request shape as CheckIn, sent to the check-out endpoint; failures likewise
                // return an empty response object.
                resourceResult = await _client.PostJsonAsync<object, CheckInCheckOutResponse>("/api/Booking/CheckOut", new
                {
                    BookingItemId = bookingItemId,
                    AppUserId = Shared.Instance.User.AppUserId,
                    ClientId = ApiClientId
                }).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }
            IsBusy = false;
            return resourceResult;
        }

        /// <summary>
        /// Extending Bookings
        /// </summary>
        /// <param name="bookingId"></param>
        /// <param name="resourceId"></param>
        /// <param name="endTime"></param>
        /// <returns></returns>
        public async Task<bool> ExtendBooking(string bookingId, string resourceId, DateTime endTime)
        {
            IsBusy = true;
            bool WasBookingProcessed = false;
            try
            {
                // Without a known web app version, no request is made and the method returns
                // false.
                if (!string.IsNullOrWhiteSpace(Shared.Instance.WebAppVersion))
                {
                    // System.Version parses dotted numeric strings, so both the stored version and
                    // the constant must be in that form. A malformed string throws, and the catch
                    // below turns that into a false result.
                    var appversion = new Version(Shared.Instance.WebAppVersion);
                    var fixVersion = new Version(GeneralConstants.AppVersion_V9100);
                    BookingResponse bookingResponse = new BookingResponse();
                    // For server versions at or above the constant, the new end time is read as a
                    // time in the selected property's time zone. Older servers get it read in the
                    // user's own time zone. In both cases it is converted to UTC before sending.
                    if (appversion >= fixVersion)
                    {
                        bookingResponse = await _client.PostJsonAsync<object, BookingResponse>("/api/Booking/ExtendBooking", new
                        {
                            BookingId = bookingId,
                            ResourceId = resourceId,
                            EndTime = DependencyService.Get<IDeviceInfoService>().ConvertUserSpecificDateToUTC(DateTime.SpecifyKind(endTime, DateTimeKind.Unspecified), Shared.Instance.SelectedPropertyTimeZone),
                            AppUserId = Shared.Instance.User.AppUserId,
                            ClientId = ApiClientId
                        }).ConfigureAwait(false);
                        // A null response leaves the result false; otherwise the server's
                        // WasBookingProcessed flag is returned.
                        if (bookingResponse != null)
                            WasBookingProcessed = bookingResponse.WasBookingProcessed;
                    }
                    else
                    {
                        bookingResponse = await _client.PostJsonAsync<object, BookingResponse>("/api/Booking/ExtendBooking", new
                        {
                            BookingId = bookingId,
                            ResourceId = resourceId,
                            EndTime = DependencyService.Get<IDeviceInfoService>().ConvertUserSpecificDateToUTC(DateTime.SpecifyKind(endTime, DateTimeKind.Unspecified), Shared.Instance.UserSpecificTimeZoneInfo),
                            AppUserId = Shared.Instance.User.AppUserId,
                            ClientId = ApiClientId
                        }).ConfigureAwait(false);
                        if (bookingResponse != null)
                            WasBookingProcessed = bookingResponse.WasBookingProcessed;
                    }
                }
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }
            IsBusy = false;
            return WasBookingProcessed;
        }

        /// <summary>
        /// Create booking for the resource
        /// </summary>
        /// <param name="resourceId"></param>
        /// <param name="date"></param>
        /// <param name="startTime"></param>
        /// <param name="endTime"></param>
        /// <returns></returns>
        public async Task<BookingResponse> BookResource(string resourceId, DateTime date, TimeSpan startTime, TimeSpan endTime)
        {
            IsBusy = true;
            // The date plus each time of day is marked Unspecified, so the conversion treats it as
            // a time in the user's time zone and turns it into UTC. For example, a date with
            // startTime 09:30 gives that date at 09:30 local time. This runs outside the try, so
            // conversion errors reach the caller.
            DateTime startDateWithTime = DependencyService.Get<IDeviceInfoService>().ConvertUserSpecificDateToUTC(DateTime.SpecifyKind(date.Add(startTime), DateTimeKind.Unspecified), Shared.Instance.UserSpecificTimeZoneInfo);
            DateTime endDateWithTime = DependencyService.Get<IDeviceInfoService>().ConvertUserSpecificDateToUTC(DateTime.SpecifyKind(date.Add(endTime), DateTimeKind.Unspecified), Shared.Instance.UserSpecificTimeZoneInfo);
            try
            {
                // Times are sent already in UTC, which is why TimeZone is fixed to "UTC". The
                // current user's email is the only attendee.
                BookingResponse bookingResponse = await _client.PostJsonAsync<object, BookingResponse>("/api/Booking/CreateBooking", new
                {
                    ResourceId = resourceId,
                    Subject = "Smart Booking",
                    Description = string.Empty,
                    StartTime = startDateWithTime,
                    EndTime = endDateWithTime,
                    Attendee = Shared.Instance.User.EmailAddress,
                    TimeZone = "UTC",
                    ClientId = ApiClientId
                }).ConfigureAwait(false);
                IsBusy = false;

                // A booking counts as created only when a response exists, it has a non-blank
                // reference number and the server marks it processed. A null response is also
                // reported to the server's exception endpoint. A non-null response that fails
                // these checks returns null without a report.
                if (bookingResponse != null && !string.IsNullOrWhiteSpace(bookingResponse.ReferenceNumber) && bookingResponse.WasBookingProcessed)
                    return bookingResponse;
                else if (bookingResponse == null)
                    await _client.PostExceptionAsync<bool>("Scan Booking returned null response", "Scan Booking API Error", "").ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }
            IsBusy = false;
            // Every path except a processed booking ends here with null.
            return null;
        }

        /// <summary>
        /// Gets booking details
        /// </summary>
        /// <param name="bookingId"></param>
        /// <param name="resourceID"></param>
        /// <returns></returns>
        public async Task<ResourceItem> GetBookingDetails(string bookingId, string resourceID)
        {
            IsBusy = true;

            ResourceItem ResourceDetails = new ResourceItem();
            try
            {
                // Delegates to MyBookingsViewModel resolved from the service locator. The IsBusy
                // set here is this view model's own flag, not that one's.
                ResourceDetails = await ServiceLocator.Current.GetInstance<MyBookingsViewModel>().GetBookingDetails(bookingId, resourceID);

            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }
            IsBusy = false;

            return ResourceDetails;
        }

        /// <summary>
        /// Validating the time frame restriction
        /// Created to check whether Smart booking and Checkout is allowed or restricted
        /// </summary>
        /// <param name="resourceId"></param>
        /// <returns></returns>
        public async Task<bool> ValidateTimeFrameRestriction(string resourceId)
        {
            DateTime resourceBookingDate = Resource.BookingDate;
            // Uses Resource's date and times, not the resourceId argument, for the window,
            // converted from the user's time zone to UTC. Resource must be set first, and these
            // lines run before the try, so their errors reach the caller.
            DateTime resourceStartTime = DependencyService.Get<IDeviceInfoService>().ConvertUserSpecificDateToUTC(DateTime.SpecifyKind(resourceBookingDate.Add(Resource.StartTime), DateTimeKind.Unspecified), Shared.Instance.UserSpecificTimeZoneInfo);
            DateTime resourceEndTime = DependencyService.Get<IDeviceInfoService>().ConvertUserSpecificDateToUTC(DateTime.SpecifyKind(resourceBookingDate.Add(Resource.EndTime), DateTimeKind.Unspecified), Shared.Instance.UserSpecificTimeZoneInfo);
            try
            {
                var scanRequest = new
                {
                    StartDateTime = resourceStartTime,
                    EndDateTime = resourceEndTime,
                    ResourceIds = new List<object> {
                        resourceId
                    },
                    ResourceTypeIds = new List<object> {
                        Shared.Instance.ResourceTypeId
                    }
                };
                // Sends the single resource ID together with the resource type ID stored by the
                // last scan.
                var scanResponse = await _client.PostJsonAsync<object, ValidateTimeFrameRestrictionModel>("/api/Resource/ValidateTimeFrameRestriction",
                     scanRequest).ConfigureAwait(false);
                // Returns true only when the server lists at least one resource ID back. A null
                // response, an empty list or an exception gives false.
                if (scanResponse != null && scanResponse.ResourceIds.Count > 0)
                    return true;
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                return false;
            }
            return false;
        }

        /// <summary>
        /// Check Restriction for particular resource type, if false then timeframe doesnt exists
        /// </summary>
        /// <returns></returns>
        public async Task<bool> GetTimeFrameRestrictionForScanResource()
        {
            bool IsTimeframeRestrictionActive = false;
            try
            {
                // When the stored type ID equals Guid.Empty's string form, the method returns true
                // without asking the server.
                if (Shared.Instance.ResourceTypeId == Guid.Empty.ToString())
                    return true;
                var apiUrl = String.Format((string.Concat("/api/ResourceType/" + Shared.Instance.ResourceTypeId)));
                List<ResourceType> result = await _client.GetJsonAsync<List<ResourceType>>(apiUrl).ConfigureAwait(false);
                // Only the first returned type is read. If the lookup throws, including on an
                // empty list, the catch logs it and the method returns false.
                IsTimeframeRestrictionActive = result[0].IsTimeframeRestrictionActive;
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }
            return IsTimeframeRestrictionActive;
        }

        /// <summary>
        /// Find if the resource is booked or free 
        /// </summary>
        /// <param name="exchangeMailId"></param>
        /// <param name="exchangeConfigurationName"></param>
        /// <returns></returns>
        public async Task<bool> CheckFreeBusyForExchangeResource(string exchangeMailId, string exchangeConfigurationName)
        {
            // Set before any work and cleared on both the normal and exception paths. Errors from
            // the time conversion below escape before the try, so in that case the flag stays
            // true.
            IsFreeBusyCalled = true;

            bool isDatetimeMatch = false;

            //Exchange receives date time in user setting time zone. This date must be converted to UTC if user is not in UTC
            DateTime StartDateTime = DependencyService.Get<IDeviceInfoService>().ConvertUserSpecificDateToUTC(DateTime.SpecifyKind(Resource.BookingDate.Add(Resource.StartTime), DateTimeKind.Unspecified), Shared.Instance.UserSpecificTimeZoneInfo);
            // Both bounds are converted the same way, so they can be compared directly with the
            // busy slots the server returns.
            DateTime EndDateTime = DependencyService.Get<IDeviceInfoService>().ConvertUserSpecificDateToUTC(DateTime.SpecifyKind(Resource.BookingDate.Add(Resource.EndTime), DateTimeKind.Unspecified), Shared.Instance.UserSpecificTimeZoneInfo);

            //Query from midnight of the start date to one second past the following midnight
            var dayStart = new DateTime(StartDateTime.Year, StartDateTime.Month, StartDateTime.Day, 0, 0, 0);
            // dayStart is built from the UTC-converted start, so the queried day is the UTC day,
            // which can differ from the user's local day.
            var dayEnd = dayStart.AddDays(1).Date + new TimeSpan(0, 0, 1);

            try
            {
                // Asks only about the one resource mailbox, requesting free/busy data for the
                // whole day window. The configuration name is sent as SmtpAddress.
                var freeBusyCheckRequest = new
                {
                    MailIdsWithMeetingAttendeeTypes = new Dictionary<string, Enum>
                            {
                                { exchangeMailId, MeetingAttendeeTypeEnum.Resource }
                            },
                    StartTime = dayStart,
                    EndTime = dayEnd,
                    Data = AvailabilityDataEnum.FreeBusy, // Response contain only freebusy detail
                    SmtpAddress = exchangeConfigurationName
                };

                var freeBusyResponse = await _client.PostJsonAsync<object, List<FreeBusyInformationResponse>>("/api/FreeBusy", freeBusyCheckRequest).ConfigureAwait(false);

                // Stored on the view model so the full list is kept for the page, not just the
                // overlap flag.
                freeBusyInfo = freeBusyResponse;

                // The guard checks only the first entry's slot list; the loops below then walk
                // every entry.
                if (freeBusyInfo != null && freeBusyInfo.Count > 0 && freeBusyInfo[0].FreeBusyInformationList != null && freeBusyInfo[0].FreeBusyInformationList.Count > 0)
                {
                    foreach (var item in freeBusyInfo)
                    {
                        foreach (var item1 in item.FreeBusyInformationList)
                        {
                            // Case-insensitive comparison, so any slot whose status is not "free"
                            // in any letter case counts as busy.
                            if (item1.UserStatus.ToLower() != "Free".ToLower())
                            {
                                // Matches when the booking's start lies inside a busy slot, or its
                                // end lies inside one. For a 10:00–11:00 booking, a busy slot from
                                // 10:30 to 12:00 matches on the end. A slot from 11:00 to 12:00
                                // does not, because the end must be strictly after the slot's
                                // start, so back-to-back slots are not conflicts.
                                if (StartDateTime >= item1.StartDate && StartDateTime < item1.EndTime || EndDateTime <= item1.EndTime && EndDateTime > item1.StartDate)
                                {
                                    isDatetimeMatch = true;
                                    break;
                                }
                                // Partially present case
                                else if (StartDateTime <= item1.StartDate && StartDateTime < item1.EndTime && EndDateTime >= item1.EndTime && EndDateTime > item1.StartDate)
                                {
                                    // This branch catches a busy slot lying wholly inside the
                                    // booking. For a 10:00–11:00 booking, a 10:15–10:45 slot fails
                                    // the first test but matches here. The break leaves only the
                                    // inner loop; the outer loop continues, but the flag is never
                                    // reset to false.
                                    isDatetimeMatch = true;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                // On failure, the result is whatever overlap was found before the exception,
                // usually false.
                IsFreeBusyCalled = false;
                return isDatetimeMatch;
            }
            // Clears the busy-check flag so the view can leave its checking state.
            IsFreeBusyCalled = false;
            return isDatetimeMatch;
        }
    }
}
