using System;
using ELBEREN.Contracts;
using ELBEREN.Models;
using Xamarin.Forms;

namespace ELBEREN.Utilities
{
    public static class DateTimeHelper
    {
        /// <summary>
        /// The weekday's name in the current culture, e.g. "Monday".
        /// </summary>
        public static string GetDayOfWeek(DateTime dateTime)
        {
            return dateTime.ToString("dddd");
        }

        /// <summary>
        /// The time now in the user's time zone, to the whole minute, from which a booking made by
        /// scanning starts.
        /// </summary>
        public static DateTime GetScanBookingTime()
        {
            var now = DependencyService.Get<IDeviceInfoService>().GetLocalTime(DateTime.UtcNow, Shared.Instance.UserSpecificTimeZone).Item1;
            return new DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute, 0);
        }
    }
}
