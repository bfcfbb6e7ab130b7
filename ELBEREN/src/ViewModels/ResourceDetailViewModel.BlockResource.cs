/*
 * Reserves a resource for the time chosen in the shared search criteria, and loads the resource
 * types offered for a property. Both methods post JSON through the view model's _client and raise
 * IsBusy while the request runs. Both read their inputs from the Shared singleton: the user, the
 * search criteria and the time zone. BlockResource writes the server's booking ids back into
 * Shared when it succeeds.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Collections.Generic;
using Xamarin.Forms;
using ELBEREN.Common.Mobile;
using ELBEREN.Models;
using Microsoft.AppCenter.Crashes;
using System.Linq;
using ELBEREN.Contracts;
using ELBEREN.Services;
using ELBEREN.Views;
using ELBEREN.Models.Booking;

namespace ELBEREN.ViewModels
{
    public partial class ResourceDetailViewModel : BaseViewModel, INotifyPropertyChanged
    {
        /// <summary>
        /// Sends the property id with the current user's role and language preference. Returns null
        /// if the response is null or the call throws.
        /// </summary>
        public async Task<List<ResourceType>> GetResourceTypes(string propertyID)
        {
            IsBusy = true;
            try
            {
                var apiData = await _client.PostJsonAsync<dynamic, List<ResourceType>>("/api/ResourceType/GetResourceTypeListByPropertyIdRoleId",
                    new
                    {
                        PropertyId = propertyID,
                        RoleId = Shared.Instance.User.RoleId,
                        LanguagePreference = Shared.Instance.User.LanguagePreference
                    }).ConfigureAwait(false);
                // Unless the flow came from My Bookings, only types whose SpaceType matches
                // Shared.Instance.SpaceTypeId are kept. From My Bookings the whole list is
                // returned.
                if (apiData != null && !Shared.Instance.IsMyBookingsToServices)
                {
                    return apiData.Where(r => r.SpaceType == Shared.Instance.SpaceTypeId).ToList();
                }
                if (apiData != null && Shared.Instance.IsMyBookingsToServices)
                {
                    return apiData.ToList();
                }
            }
            catch (Exception ex)
            {
                // The error is reported to App Center Crashes, and the method then falls through
                // to return null.
                Crashes.TrackError(ex);
            }
            finally
            {
                IsBusy = false;
            }
            return null;
        }

        /// <summary>
        /// Posts a one-item list holding a new BlockedResource built from freshly generated ids.
        /// Returns true only if the server sends back a non-empty list.
        /// </summary>
        public async Task<bool> BlockResource()
        {
            var bookingId = Guid.NewGuid().ToString();
            var bookingItemId = Guid.NewGuid().ToString();
            var bookingItemBusyId = Guid.NewGuid().ToString();

            // The date plus the time span gives the wall-clock moment, e.g. BookingDate at
            // midnight plus StartTime 09:30 gives 09:30 that day.
            DateTime timeFrom = Shared.Instance.SearchCriteria.BookingDate.Add(Shared.Instance.SearchCriteria.StartTime);
            DateTime timeTo = Shared.Instance.SearchCriteria.BookingDate.Add(Shared.Instance.SearchCriteria.EndTime);

            // The kind is set to Unspecified so the value is passed as a plain wall-clock time,
            // and the service converts it to UTC with the user's time zone.
            timeFrom = DependencyService.Get<IDeviceInfoService>().ConvertUserSpecificDateToUTC(DateTime.SpecifyKind(timeFrom, DateTimeKind.Unspecified), Shared.Instance.UserSpecificTimeZoneInfo);
            timeTo = DependencyService.Get<IDeviceInfoService>().ConvertUserSpecificDateToUTC(DateTime.SpecifyKind(timeTo, DateTimeKind.Unspecified), Shared.Instance.UserSpecificTimeZoneInfo);

            IsBusy = true;
            bool IsBlockResource = false;
            try
            {
                var apiData = await _client.PostJsonAsync<List<BlockedResource>, List<BlockedResource>>("/api/BlockResource/SaveBlockResourceList",
                    new List<BlockedResource>()
                    {
                        new BlockedResource()
                        {
                            IsNew = true,
                            BookingId = bookingId,
                            BookingItemId = bookingItemId,
                            ResourceId = Resource.ResourceId,
                            BookingItemStatusId = "5f6065b2-d392-4b0e-a738-f16f71f1547e",
                            IsBlockedResource = true,
                            LastActivityDateTime = DateTime.SpecifyKind(DateTime.UtcNow, DateTimeKind.Utc),
                            StartUTC = timeFrom,
                            StartWithSetUpUTC = Resource.Setup.HasValue && Resource.Setup > 0 ? timeFrom.AddMinutes(-Resource.Setup.Value) : timeFrom,
                            FinishUTC = timeTo,
                            FinishWithBreakDownUTC = Resource.Breakdown.HasValue && Resource.Breakdown > 0 ? timeTo.AddMinutes(Resource.Breakdown.Value) : timeTo,
                            TimeZoneInfoId = "UTC"
                        }
                    }).ConfigureAwait(false);
                IsBusy = false;
                if (apiData != null && apiData.Count > 0)
                {
                    // The ids returned by the server, not the locally generated ones, are stored
                    // for the later booking steps.
                    Shared.Instance.BookingId = apiData[0].BookingId;
                    Shared.Instance.BookingItemId = apiData[0].BookingItemId;
                    Shared.Instance.BookingItemBusyId = apiData[0].BusyId;
                    IsBlockResource = true;
                }

            }
            catch (Exception ex)
            {
                // A failed request is reported to App Center, and the method returns false.
                Crashes.TrackError(ex);
            }
            IsBusy = false;
            return IsBlockResource;
        }
    }
}
