using System;
using System.Globalization;
using Xamarin.Forms;

namespace ELBEREN.Utilities
{
    /// <summary>
    /// Turns a flag over: shows what the bound flag hides, enables what it disables.
    /// </summary>
    public class BooleanNotConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(value is bool flag && flag);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(value is bool flag && flag);
        }
    }
}
