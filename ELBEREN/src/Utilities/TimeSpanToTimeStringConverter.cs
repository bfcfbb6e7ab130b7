using System;
using System.Globalization;
using ELBEREN.Contracts;
using ELBEREN.Models;
using ELBEREN.Utilities;
using Xamarin.Forms;

namespace ELBEREN.Utilities
{
    /// <summary>
    /// class name: TimeSpanToTimeStringConverter
    /// Purpose: The converts time spans to the specified time.
    /// </summary>
    public class TimeSpanToTimeStringConverter : IValueConverter
    {
        public static TimeSpanToTimeStringConverter Instance = new TimeSpanToTimeStringConverter();

        /// <summary>
        /// method name: Convert()
        /// Purpose: To the converts time spans to the specified time.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Assumes value is a TimeSpan; any other type makes the cast throw.
            var timeSpan = (TimeSpan) value;
            // Also stores the user's current local time in Shared.Instance as a side effect of
            // each conversion.
            Shared.Instance.UserSpecificDateTime = DependencyService.Get<IDeviceInfoService>().GetLocalTime(DateTime.UtcNow, Shared.Instance.UserSpecificTimeZone).Item1;
            // The span is added to today's date in the user's zone, so 14:30 gives today at 14:30
            // there.
            var dateTime = Shared.Instance.UserSpecificDateTime.Date + timeSpan;
            var dateTimeFormat = CultureInfo.CurrentCulture.DateTimeFormat;
            // A 12-hour pattern with "hh" is kept; only the seconds are dropped, so "hh:mm:ss tt"
            // becomes "hh:mm tt".
            if (dateTimeFormat.LongTimePattern.Contains("hh"))
            {
                var longTimePattern = dateTimeFormat.LongTimePattern.Replace(":ss", string.Empty).Replace(":s", string.Empty);
                return dateTime.ToString(longTimePattern);
            }

            // Otherwise "h" is doubled, so "h:mm:ss tt" becomes "hh:mm tt" and a 24-hour
            // "HH:mm:ss" becomes "HH:mm".
            var time = dateTimeFormat.LongTimePattern.Replace("h", "hh").Replace(":ss", string.Empty).Replace(":s", string.Empty);
            return dateTime.ToString(time);
        }

        /// <summary>
        /// method name: ConvertBack()
        /// Purpose: Converting back is not supported.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException("TimeSpanToTimeStringConverter.ConvertBack");
        }

        /// <summary>
        /// method name: ConvertTimeSpanToDeviceTime()
        /// Purpose: To converts time span to device time
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public string ConvertTimeSpanToDeviceTime(object value)
        {
            var timeSpan = (TimeSpan)value;
            // Added to DateTime.MinValue, so no date or time zone is involved; a negative span or
            // one of days would overflow or show a wrapped hour.
            var dateTime = DateTime.MinValue + timeSpan;
            var dateTimeFormat = CultureInfo.CurrentCulture.DateTimeFormat;

            if (dateTimeFormat.LongTimePattern.Contains("hh"))
            {
                var longTimePattern = dateTimeFormat.LongTimePattern.Replace(":ss", string.Empty).Replace(":s", string.Empty);
                return dateTime.ToString(longTimePattern);
            }

            var time = dateTimeFormat.LongTimePattern.Replace("h", "hh").Replace(":ss", string.Empty).Replace(":s", string.Empty);
            return dateTime.ToString(time);
        }
    }
}
