/*
 * Xamarin.Forms value converter that maps a bool to one of two configured objects of type T, and
 * maps back again.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace LMS.Helpers
{
    internal class BooleanToObjectConverter<T> : IValueConverter
    {
        public T FalseObject { get; set; }

		public T TrueObject { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The cast throws if the bound value is not a bool, including null.
            return ((bool)value) ? TrueObject : FalseObject;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
			// Returns true only when the value equals TrueObject; any other value gives false, and
			// a null value throws.
			return ((T)value).Equals(TrueObject);
        }
    }
}
