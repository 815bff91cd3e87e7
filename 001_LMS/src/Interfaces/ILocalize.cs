/*
 * Reads the current culture and switches localization to a language code.
 */
using System.Globalization;

namespace LMS.Interfaces
{
	public interface ILocalize
	{
		CultureInfo GetCurrentCultureInfo();

		void SetLocalize(string languageCode);
	}
}
