using System;
using System.Globalization;
using Xamarin.Forms;

namespace ELBEREN.Utilities
{
    /// <summary>
    /// Colours an add-on's quantity box from its ActiveStatus: "Active" (selected) in the accent
    /// orange, anything else in grey.
    /// </summary>
    public class ColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value as string == "Active" ? Color.FromRgb(242, 109, 39) : Color.Gray;
        }

        /// <summary>
        /// One-way only. Converting back throws.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
