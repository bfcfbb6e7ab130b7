/*
 * Binds a group of radio buttons to one shared value: a button shows checked when its parameter
 * equals the bound value, with both null also counting as a match, and checking a button writes
 * its parameter back.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace ELBEREN.Utilities
{
    public class RadioGroupButonConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value == null && parameter == null || (parameter != null && value != null &&
                                                          object.Equals(value, parameter));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if ((bool) value)
            {
                return parameter;
            }

            // An unchecked button skips writing a value back.
            return Binding.DoNothing;
        }
    }
}
