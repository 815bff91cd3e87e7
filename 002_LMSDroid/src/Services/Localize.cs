/*
 * Chooses and remembers the app culture. SetLocalize applies an explicit language to the calling
 * thread and stores it. GetCurrentCultureInfo returns the stored culture, or derives one once from
 * the device locale without changing any thread's culture.
 */
using LMS.Interfaces;
using System;
using System.Globalization;
using System.Linq;
using System.Threading;

namespace LMS.Droid.Services
{
    public class Localize : ILocalize
    {
        /// <summary>
        /// Static, so the choice is shared by all instances for the life of the process.
        /// </summary>
        private static CultureInfo _cultureInfo;

        public void SetLocalize(string languageCode)
        {
            var cultureInfo = new CultureInfo(languageCode);
            // Only the calling thread changes; other threads keep their own culture.
            Thread.CurrentThread.CurrentCulture = cultureInfo;
            Thread.CurrentThread.CurrentUICulture = cultureInfo;
            _cultureInfo = cultureInfo;
        }

        public CultureInfo GetCurrentCultureInfo()
        {
            if (_cultureInfo != null)
            {
                return _cultureInfo;
            }

            // Java formats locales as 'pt_BR', and replacing the underscore gives the .NET form
            // 'pt-BR'.
            string systemLanguage = Java.Util.Locale.Default.ToString().Replace("_", "-");

            const string defaultLanguage = "en";

            CultureInfo cultureInfo;

            try
            {
                if (!IsCultureExist(systemLanguage))
                {
                    // An unknown 'ab-CD' falls back to 'ab'. A name shorter than two characters,
                    // or an unknown language, throws and ends in the catch with 'en'.
                    systemLanguage = systemLanguage.Substring(0, 2);
                }

                cultureInfo = new CultureInfo(systemLanguage);
            }
            catch
            {
                cultureInfo = new CultureInfo(defaultLanguage);
            }

            _cultureInfo = cultureInfo;

            return cultureInfo;
        }

        static bool IsCultureExist(string cultureName)
        {
            // Scans every culture the runtime knows on each call, matching the name exactly and
            // case-sensitively.
            return CultureInfo.GetCultures(CultureTypes.AllCultures).Any(culture => culture.Name == cultureName);
        }
    }
}
