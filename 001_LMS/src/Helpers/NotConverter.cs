/*
 * Turns a bound boolean into its opposite both ways. A null or non-boolean value throws from the
 * cast.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace LMS.Helpers
{
    /// <summary>
    /// Inverts a boolean.
    /// </summary>
    public class NotConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Serves two-way bindings, since inverting twice gives back the original value.
            return !(bool)value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(bool)value;
        }
    }
}
