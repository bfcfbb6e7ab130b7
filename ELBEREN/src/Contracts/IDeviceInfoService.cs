using NodaTime;
using System;

namespace ELBEREN.Contracts
{
    public interface IDeviceInfoService
    {     
        /// <summary>
        /// To convert date time into device specified date format.;
        /// </summary>
        /// <param name="inputDateTime"></param>
        /// <returns>Date string as per device specified format</returns>
        string ConvertToDeviceShortDateFormat(DateTime inputDateTime);

        /// <summary>
        /// To convert date time into device specified time format.;
        /// </summary>
        /// <param name="inputDateTime"></param>
        /// <returns>Time string as per device specified format</returns>
        string ConvertToDeviceTimeFormat(DateTime inputDateTime);

        /// <summary>
        /// Returns the converted time together with the zone used. That zone can then be passed to
        /// the two UTC conversions below.
        /// </summary>
        Tuple<DateTime, TimeZoneInfo> GetLocalTime(DateTime datetime, string locale);
        DateTime ConvertUserSpecificDateToUTC(DateTime datetime, TimeZoneInfo tz);

        /// <summary>
        /// This is the reverse of ConvertUserSpecificDateToUTC. Use the same TimeZoneInfo both ways
        /// for a round trip.
        /// </summary>
        DateTime ConvertUTCToUserSpecificDate(DateTime datetime, TimeZoneInfo tz);

        /// <summary>
        /// The NodaTime result carries the destination zone and its offset, not just a bare clock
        /// time.
        /// </summary>
        ZonedDateTime ConvertSourcetoDesitationTime(DateTime sourceDateTime, string sourceTimeZoneId, string destinationTimeZoneId);

        /// <summary>
        /// To Disable Side Pan on mobile
        /// </summary>
        /// <returns>string</returns>
        string DisableSidePan();

        void LoadWebView(string url);
    }
}
