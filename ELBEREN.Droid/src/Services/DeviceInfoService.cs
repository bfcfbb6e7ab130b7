/*
 * Converts dates and times between the user's chosen time zone, UTC and the device's display
 * formats for shared code. The Casablanca zone is handled with NodaTime's tz database, while other
 * zones go through TimeZoneInfo. ConvertDateTimeToUnixTime reaches ConvertUserSpecificDateToUTC
 * through DependencyService, which this registration points back at this class.
 */
using Android.OS;
using System;

using Xamarin.Forms;
using Java.IO;
using Android.Webkit;

using ELBEREN.Droid.Renderers;
using ELBEREN.Utilities;
using ELBEREN.Models;
using Microsoft.AppCenter.Crashes;

[assembly: Dependency(typeof(ELBEREN.Droid.Services.DeviceInfoService))]
namespace ELBEREN.Droid.Services
{
    public class DeviceInfoService : ELBEREN.Contracts.IDeviceInfoService
    {
        public string ConvertToDeviceShortDateFormat(DateTime inputDateTime)
        {
            // Uses the device locale's short date pattern. Java's formatter shows the instant in
            // the device's default time zone, so the text matches the user's zone only when the
            // two agree.
            Java.Text.DateFormat dateFormat = Android.Text.Format.DateFormat.GetDateFormat(Android.App.Application.Context);

            long? dateInUnixTime = ConvertDateTimeToUnixTime(inputDateTime, true, DateTimeKind.Local);

            if (dateInUnixTime == null)
            {
                return string.Empty;
            }
            else
            {
                using (Java.Util.Date d = new Java.Util.Date((long)dateInUnixTime))
                {
                    return dateFormat.Format(d);
                }
            }
        }

        public string ConvertToDeviceTimeFormat(DateTime inputDateTime)
        {
            Java.Text.DateFormat dateFormat = Android.Text.Format.DateFormat.GetTimeFormat(Android.App.Application.Context);

            long? dateInUnixTime = ConvertDateTimeToUnixTime(inputDateTime, true, DateTimeKind.Local);

            if (dateInUnixTime == null)
            {
                return string.Empty;
            }
            else
            {
                using (Java.Util.Date d = new Java.Util.Date((long)dateInUnixTime))
                {
                    return dateFormat.Format(d);
                }
            }
        }

        // converting datetime to unix time
        private readonly static DateTime EpochDateTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// Reads date as wall time in Shared.UserSpecificTimeZoneInfo, converts it to UTC and
        /// counts the seconds since the epoch; a null date gives null. The seconds are rounded to a
        /// whole number before scaling: in the UTC zone, 00:00:01.6 on the epoch day gives 2, or
        /// 2000 in milliseconds.
        /// </summary>
        public static long? ConvertDateTimeToUnixTime(DateTime? date, bool isDatarequiredInMilliSeconds = false, DateTimeKind dateTimeKind = DateTimeKind.Local)
        {
            if (date.HasValue)
            {

                // Kind is reset to Unspecified because TimeZoneInfo.ConvertTimeToUtc throws for a
                // Local-kind value paired with a zone other than Local.
                return Convert.ToInt64((DependencyService.Get<ELBEREN.Contracts.IDeviceInfoService>().ConvertUserSpecificDateToUTC(DateTime.SpecifyKind(date.Value, DateTimeKind.Unspecified), Shared.Instance.UserSpecificTimeZoneInfo) - EpochDateTime).TotalSeconds) * (isDatarequiredInMilliSeconds ? 1000 : 1);
            }
            return null;
        }

        #region Get Timezone
        /// <summary>
        /// locale is a time zone id in Windows or IANA form, resolved by TimeZoneConverter, and
        /// datetime must have Kind Utc for NodaTime's FromDateTimeUtc. Returns the local wall time
        /// paired with the resolved zone, and rethrows any conversion error.
        /// </summary>
        public Tuple<DateTime, TimeZoneInfo> GetLocalTime(DateTime datetime, String locale)
        {
            TimeZoneInfo timeZoneInfo = TimeZoneConverter.TZConvert.GetTimeZoneInfo(locale);

            try
            {
                if(timeZoneInfo != null && timeZoneInfo.Id.Equals("Africa/Casablanca"))

                {
                    NodaTime.DateTimeZone timeZone = NodaTime.DateTimeZoneProviders.Tzdb["Africa/Casablanca"];
                    var utcInstant = NodaTime.Instant.FromDateTimeUtc(datetime);

                    var nodatimezone = new NodaTime.ZonedDateTime(utcInstant, timeZone);

                    return Tuple.Create(nodatimezone.ToDateTimeUnspecified(), timeZoneInfo);
                }

                return Tuple.Create(TimeZoneInfo.ConvertTimeBySystemTimeZoneId(datetime, timeZoneInfo.Id), timeZoneInfo);

            }
            catch (Exception)
            {
                throw;
            }
        }

        public DateTime ConvertUserSpecificDateToUTC(DateTime datetime, TimeZoneInfo tz)
        {
            if(tz != null && tz.Id.Equals("Africa/Casablanca"))
            {
                NodaTime.DateTimeZone timeZone = NodaTime.DateTimeZoneProviders.Tzdb["Africa/Casablanca"];

                // InZoneLeniently resolves a wall time that falls in a daylight-saving gap by
                // shifting it forward, and an ambiguous one to the earlier offset, instead of
                // throwing.
                return NodaTime.LocalDateTime.FromDateTime(DateTime.SpecifyKind(datetime, DateTimeKind.Utc)).InZoneLeniently(timeZone).ToInstant().ToDateTimeUtc();
                
            }

            return TimeZoneInfo.ConvertTimeToUtc(datetime, tz);
        }

        public DateTime ConvertUTCToUserSpecificDate(DateTime datetime, TimeZoneInfo tz)
        {
            if (tz != null && tz.Id.Equals("Africa/Casablanca"))
            {
                NodaTime.DateTimeZone timeZone = NodaTime.DateTimeZoneProviders.Tzdb["Africa/Casablanca"];

                return NodaTime.Instant.FromDateTimeUtc(DateTime.SpecifyKind(datetime, DateTimeKind.Utc)).InZone(timeZone).ToDateTimeUnspecified();

            }

            return TimeZoneInfo.ConvertTimeFromUtc(datetime, tz);
        }


        /// <summary>
        /// Interprets the wall time in the source zone and returns the same instant in the
        /// destination zone. For example, 09:00 in a UTC+1 zone is 08:00 UTC, which is 10:00 in a
        /// UTC+2 zone. Unknown zone ids throw, and AtStrictly throws for a wall time that is
        /// skipped or repeated in the source zone.
        /// </summary>
        public NodaTime.ZonedDateTime ConvertSourcetoDesitationTime(DateTime sourceDateTime, string sourceTimeZoneId, string destinationTimeZoneId)
        {
            var provider = NodaTime.DateTimeZoneProviders.Tzdb;
            var sourceTimezone = provider[sourceTimeZoneId];
            var destinationTimezone = provider[destinationTimeZoneId];

            var localDateTime = NodaTime.LocalDateTime.FromDateTime(sourceDateTime);
            var sourceUtcTime = sourceTimezone.AtStrictly(localDateTime).ToInstant();
            return sourceUtcTime.InZone(destinationTimezone);
        }
        #endregion
        
        /// <summary>
        /// Turns off the swipe that opens the side menu. If MainPage is not a MasterDetailPage, the
        /// null access is caught and the exception text is returned in place of "success".
        /// </summary>
        public string DisableSidePan()
        {
            try
            {
                string strResponse = "success";
                (Xamarin.Forms.Application.Current.MainPage as MasterDetailPage).IsGestureEnabled = false;

                return strResponse;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                return ex.ToString();
            }
        }

        public void LoadWebView(string url)
        {
            
         }
    }
}
