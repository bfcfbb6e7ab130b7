/*
 * Turns an image name bound from the UI into a URL on the configured API, and falls back to the
 * bundled logo when a logo binding is empty.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace ELBEREN.Utilities
{
    public class ImagePathConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (System.Convert.ToString(parameter) == "Logo" && string.IsNullOrWhiteSpace(System.Convert.ToString(value)))
                return "elberenMainlogo.png";

            // Null becomes noimage.png, but an empty string is kept, so parameter "Room" with ""
            // gives ".../api/Image/Room/".
            var url = ELBEREN.Models.Shared.Instance.ApiUrl + "/api/Image/" + parameter + "/" + (value ?? "noimage.png");

            return url;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
