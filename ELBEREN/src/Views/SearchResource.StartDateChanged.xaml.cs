/*
 * Recomputes the selected start date and time as the property's local time whenever the start date
 * changes, and stores a display label on the view model. It chooses a conversion path by comparing
 * the server web app version with a fixed app version. All work is skipped when that version is
 * blank, and any exception goes to Crashes.TrackError instead of propagating.
 */
using ELBEREN.Contracts;
using ELBEREN.Models;
using ELBEREN.Utilities;
using ELBEREN.ViewModels;
using Rg.Plugins.Popup.Pages;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using TimeZoneConverter;
using NodaTime;
using Version = System.Version;

namespace ELBEREN.Views
{
    public partial class SearchResource : ContentPage
    {
        private void StartDate_EventHandler(object sender, DateChangedEventArgs e)
        {
            try
            {
                // Adds the time of day to the date, so a midnight date plus 14:30 gives 14:30 that
                // day.
                var FromDatetime = ViewModel.StartDate.Add(ViewModel.StartTime);
                if (!string.IsNullOrWhiteSpace(Shared.Instance.WebAppVersion))
                {
                    // new Version throws on a malformed string, and the catch below absorbs that.
                    Version ApiVersion = new Version(Shared.Instance.WebAppVersion);
                    Version AppVersion = new Version(GeneralConstants.AppVersion_V9100);
                    if ((ApiVersion) >= (AppVersion))
                    {
                        // Maps the Windows zone id to IANA with region "001" so the lookup gets an
                        // IANA id.
                        var propertyTimeZone = TimeZoneInfo.FindSystemTimeZoneById(TZConvert.WindowsToIana(ViewModel.SelectedPropertyTimeZone, "001"));
                        var time = DependencyService.Get<IDeviceInfoService>().ConvertSourcetoDesitationTime(FromDatetime, propertyTimeZone?.DisplayName, Shared.Instance.UserSpecificTimeZoneInfo?.DisplayName);
                        var LocalTime = time.LocalDateTime;
                        // The label is empty when UserSpecificTimeZone equals TimeZone; otherwise
                        // it is "HH:mm" or "hh:mm tt" plus the suffix.
                        ViewModel.SelectedPropertyLocalTimeText = Shared.Instance.UserSpecificTimeZone != Shared.Instance.TimeZone ? Shared.Instance.Is24HourFormat ? LocalTime.ToString("HH:mm", System.Globalization.CultureInfo.DefaultThreadCurrentCulture) + GeneralConstants.LocalTimeAtProperty : LocalTime.ToString("hh:mm tt", System.Globalization.CultureInfo.DefaultThreadCurrentCulture) + GeneralConstants.LocalTimeAtProperty : "";
                    }
                    else
                    {
                        // Older path: Unspecified marks FromDatetime as wall time in the user's
                        // zone, which is converted to UTC and then to the property's zone.
                        var UTCTime = DependencyService.Get<IDeviceInfoService>().ConvertUserSpecificDateToUTC(DateTime.SpecifyKind(FromDatetime, DateTimeKind.Unspecified), Shared.Instance.UserSpecificTimeZoneInfo);
                        var time = DependencyService.Get<IDeviceInfoService>().GetLocalTime(UTCTime, ViewModel.SelectedPropertyTimeZone);
                        var LocalTime = time.Item1;

                        ViewModel.SelectedPropertyLocalTimeText = Shared.Instance.UserSpecificTimeZone != Shared.Instance.TimeZone ? Shared.Instance.Is24HourFormat ? LocalTime.ToString("HH:mm") + GeneralConstants.LocalTimeAtProperty1 : LocalTime.ToString("hh:mm tt") + GeneralConstants.LocalTimeAtProperty1 : "";
                    }
                }
            }

            catch (Exception ex)
            {

                Crashes.TrackError(ex);
            }
        }

    }
}
