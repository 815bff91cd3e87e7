/*
 * Turns a bound value into a visibility flag that is true only for a string with at least one
 * character.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace LMS.Helpers
{
    /// <summary>
    /// Gives true when the string holds any character.
    /// </summary>
    public class StringNotEmptyConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A value that is not a string, such as a number, counts as empty because the cast
            // gives null.
            return !string.IsNullOrEmpty(value as string);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
