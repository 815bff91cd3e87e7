/*
 * Part of the plain Android stand-in (see README): the device locale, taken from the current
 * culture and written the Java way ("pt_BR"). The invariant culture, which has no language of its
 * own, stands for English, as a device always has a language.
 */
using System.Globalization;

namespace Java.Util
{
    public class Locale : Java.Lang.Object
    {
        private readonly string _name;

        private Locale(string name)
        {
            _name = name;
        }

        public static Locale Default
        {
            get
            {
                var culture = CultureInfo.CurrentCulture;
                return new Locale(culture.Name.Length == 0 ? "en" : culture.Name.Replace('-', '_'));
            }
        }

        public override string ToString() => _name;
    }
}
