/*
 * Drives the settings page: a list of locale rows built from a fixed culture list, and the
 * open-course-in-app switch. Initialize marks the row for the current culture, falling back by
 * language and then to the first entry, and reads the switch from the current user. Picking
 * another row moves the selection and shows the apply and cancel buttons. Applying saves the
 * culture and rebuilds the main page; cancelling rebuilds the rows. The switch writes through to
 * the setting service whenever its value changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using LMS.Interfaces;
using LMS.Resources;
using LMS.ViewModels.MenuViewModels;
using Xamarin.Forms;

namespace LMS.ViewModels
{
    public class SettingsViewModel : ViewModelBase
	{
		/// <summary>
		/// The first entry is the fallback when the current culture matches none of these codes.
		/// </summary>
		static readonly string[] SupportedCultures = { "en", "da", "de", "es", "fr", "it", "nb", "nl", "pt-BR", "pt", "ru", "se", "vi" };

		List<LocaleItemViewModel> _supportedLocaleItems;
		LocaleItemViewModel _selectedItem;
		readonly Func<string, LocaleItemViewModel> _localeViewModelFactory;
		readonly IAccountService _accountService;
		readonly INavigator _navigator;
		readonly ISettingService _settingService;
		bool _isButtonsVisible;
		bool _openCourseInApp;

		public SettingsViewModel(
			Func<string, LocaleItemViewModel> localeViewModelFactory,
			IAccountService accountService,
			INavigator navigator,
			ISettingService settingService)
		{
			_localeViewModelFactory = localeViewModelFactory;
			_accountService = accountService;
			_navigator = navigator;
			_settingService = settingService;
			ApplyChangesCommand = new Command(ApplyChanges);
			CancelChangesCommand = new Command(CancelChanges);
			Title = AppResources.SettingsMenuItem;
			Initialize();
		}

		public ICommand ApplyChangesCommand { get; set; }

		public ICommand CancelChangesCommand { get; set; }

		public bool IsButtonsVisible
		{
			get { return _isButtonsVisible; }
			set { SetProperty(ref _isButtonsVisible, value); }
		}

		public bool OpenCourseInApp
		{
			get { return _openCourseInApp; }

		    set
		    {
                // Saves only when the value differs from the field. In Initialize, a true value
                // from the user record is written back once, while false is not.
                if (_openCourseInApp != value)
		        {
		            _settingService.UpdateOpenCourseInAppSetting(value);
                }

                SetProperty(ref _openCourseInApp, value);
            }
        }
		
		public List<LocaleItemViewModel> SupportedLocaleItems
		{
			get { return _supportedLocaleItems; }
			set { SetProperty(ref _supportedLocaleItems, value); }
		}

		public LocaleItemViewModel SelectedItem
		{
			get { return _selectedItem; }
			set
			{
				SetProperty(ref _selectedItem, value);
			    // A cleared selection is stored and otherwise ignored.
			    if (SelectedItem == null)
			    {
			        return;
			    }

				// First relies on Initialize having flagged one row and throws if none is flagged.
				var old = SupportedLocaleItems.First(locale => locale.IsSelected);
				// Re-picking the already selected row leaves the buttons as they are.
				if (old != value)
				{
					old.IsSelected = false;
					value.IsSelected = true;
					IsButtonsVisible = true;
				}
			}
		}

		void Initialize()
		{
			// Each call rebuilds every row, discarding any pending, unapplied selection.
			SupportedLocaleItems = SupportedCultures.Select(_localeViewModelFactory).ToList();
            var currentCulture = _settingService.GetCurrentCultureInfo();
		    // The exact name is tried first, then the language. For example, "pt-BR" matches its
		    // own row, "de-AT" falls back to "de", and an unlisted language falls to "en".
		    var current = SupportedLocaleItems.FirstOrDefault(locale => locale.LanguageCode == currentCulture.Name)
		        ?? SupportedLocaleItems.FirstOrDefault(
		        locale => locale.LanguageCode == currentCulture.TwoLetterISOLanguageName)
		        ?? SupportedLocaleItems[0];
			current.IsSelected = true;

			OpenCourseInApp = _accountService.GetCurrentUser().OpenCourseInApp;
		}

		void ApplyChanges()
		{
			// The row flagged IsSelected, not SelectedItem, decides what is saved.
			var selectedlocale = SupportedLocaleItems.First(locale => locale.IsSelected);
			_settingService.SaveCultureInfo(selectedlocale.LanguageCode);
			ReloadMainPage();
		}

		void CancelChanges()
		{
			// Rebuilding re-marks the row for the current culture, dropping the pending choice.
			Initialize();
			IsButtonsVisible = false;
		}

		void ReloadMainPage()
		{
			(Application.Current.MainPage.BindingContext as MainViewModel)?.UnSubscribeAllEvents();
			// The old main view model drops its event subscriptions before a new main page
			// replaces it and is initialised.
			_navigator.ChangeMainPage<MainViewModel>(null).Initialize();
		}
	}
}
