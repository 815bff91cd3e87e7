/*
 * Describes one selectable language for the settings list, built from a culture code. The
 * CultureInfo supplies the English name and the native name, and the native name has its first
 * letter capitalised. IsSelected marks the chosen row.
 */
using System.Globalization;

namespace LMS.ViewModels
{
	public class LocaleItemViewModel : ViewModelBase
	{
		private string _languageCode;
		private string _languageNativeName;
		private string _languageEnglishName;
		bool _isSelected;

		public LocaleItemViewModel(string languageCode)
		{
			// An unknown code makes the CultureInfo constructor throw CultureNotFoundException.
			CultureInfo culture = new CultureInfo(languageCode);
			LanguageEnglishName = culture.EnglishName;
			LanguageNativeName = FirstCharToUpper(culture.NativeName);
			LanguageCode = languageCode;
		}

		public string LanguageCode
		{
			get { return _languageCode; }
			set { SetProperty(ref _languageCode, value); }
		}

		public bool IsSelected
		{
			get { return _isSelected; }
			set { SetProperty(ref _isSelected, value); }
		}

		public string LanguageNativeName
		{
			get { return _languageNativeName; }
			set { SetProperty(ref _languageNativeName, value); }
		}

		public string LanguageEnglishName
		{
			get { return _languageEnglishName; }
			set { SetProperty(ref _languageEnglishName, value); }
		}

		private static string FirstCharToUpper(string input)
		{
			// Uppercases only the first character, so "español" becomes "Español"; the rest is
			// kept as is.
			return input[0].ToString().ToUpper() + input.Substring(1);
		}
	}
}
