/*
 * Hands the tapped item itself to a binding instead of the ItemTapped event args.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace ELBEREN.Utilities
{
    public class ListViewSelectedItemConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any other value makes "as" yield null, so reading .Item throws
            // NullReferenceException.
            return (value as ItemTappedEventArgs).Item;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
