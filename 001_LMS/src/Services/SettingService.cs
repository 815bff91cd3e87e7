/*
 * Manages the app language. The chosen code is persisted in the db repository, applied to the
 * platform localizer and, on save, also to AppResources. The getter prefers the saved language
 * over the device culture, and SetCultureInfo reapplies a saved language only when one exists.
 */
namespace LMS.Services
{
    using System.Globalization;

    using LMS.Interfaces;
    using LMS.Resources;

    public class SettingService : ISettingService
    {
        private readonly ILocalize _localize;

        private readonly IDbRepository _dbRepository;

        #region Constructors

        public SettingService(ILocalize localize, IDbRepository dbRepository)
        {
            this._localize = localize;
            this._dbRepository = dbRepository;
        }

        #endregion

        public CultureInfo GetCurrentCultureInfo()
        {
            var savedCulture = this._dbRepository.GetSavedLanguage();

            if (savedCulture == null)
            {
                // With nothing saved, the culture reported by the localizer is returned.
                return this._localize.GetCurrentCultureInfo();
            }

            // The saved string must be a culture name that CultureInfo recognises, or the
            // constructor throws.
            return new CultureInfo(savedCulture);
        }

        public void SaveCultureInfo(string languageCode)
        {
            this._dbRepository.SaveLanguage(languageCode);
            this._localize.SetLocalize(languageCode);
            // Only saving updates AppResources.Culture; SetCultureInfo touches the localizer
            // alone.
            AppResources.Culture = new CultureInfo(languageCode);
        }

        public void SetCultureInfo()
        {
            var savedCulture = this._dbRepository.GetSavedLanguage();

            if (savedCulture != null)
            {
                this._localize.SetLocalize(savedCulture);
            }
        }

        public void UpdateOpenCourseInAppSetting(bool value)
        {
            // Passes the flag straight to the repository without changing any culture state.
            this._dbRepository.UpdateOpenCourseInAppSetting(value);
        }
    }
}
