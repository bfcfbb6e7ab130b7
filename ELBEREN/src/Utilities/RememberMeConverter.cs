using System;
using System.Globalization;
using Xamarin.Forms;

namespace ELBEREN.Utilities
{
    /// <summary>
    /// class name: RememberMeConverter
    /// Purpose: To convert the remember me flag into the checkbox image name.
    /// </summary>
    public class RememberMeConverter : IValueConverter
    {
        /// <summary>
        /// Image names for the checkbox; they must match the image assets in the app.
        /// </summary>
        private const string CheckboxUnCheckedImage = "checkbox";
        private const string CheckboxCheckedImage = "checked";

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Assumes a bool; a null or non-bool value makes this cast throw.
            if (!(bool) value)
            {
                return CheckboxUnCheckedImage;
            }

            return CheckboxCheckedImage;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
