/*
 * Reads, saves and applies the app culture, and stores the open-course-in-app setting.
 */
using System.Globalization;

namespace LMS.Interfaces
{
	public interface ISettingService
	{
		CultureInfo GetCurrentCultureInfo();

		void SaveCultureInfo(string languageCode);

		void SetCultureInfo();

	    void UpdateOpenCourseInAppSetting(bool value);
	}
}
