using System;
using System.Collections;
using System.Globalization;
using Xamarin.Forms;

namespace LMS.Helpers
{
    /// <summary>
    /// Gives true when the list is null or empty; a parameter of true inverts it, so the result
    /// tells that the list holds items.
    /// </summary>
    public class ListEmptyConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var list = value as IEnumerable;
            var isEmpty = list == null || !list.GetEnumerator().MoveNext();
            var invert = parameter != null && System.Convert.ToBoolean(parameter, CultureInfo.InvariantCulture);
            return isEmpty != invert;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
