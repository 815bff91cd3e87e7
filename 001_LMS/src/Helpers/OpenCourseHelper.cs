using System.Threading.Tasks;
using LMS.DAL.Entities;
using LMS.Interfaces;
using LMS.Models.AppModels;
using LMS.Resources;
using LMS.ViewModels;

namespace LMS.Helpers
{
    public static class OpenCourseHelper
    {
        /// <summary>
        /// Opens the course's LMS page in the web view page, with the account's login and password
        /// encrypted as "login:password"; offline it tells the user instead.
        /// </summary>
        public static async Task OpenInBrowser(Course course, INavigator navigator, Account account,
            IEncryptService encryptService, IDialogProvider dialogProvider, bool isOnline)
        {
            if (!isOnline)
            {
                await dialogProvider.DisplayAlert(AppResources.AttentionMessage, AppResources.CourseNotSupportOffline, AppResources.CancelText);
                return;
            }

            await navigator.Push<PlayNonScormViewModel>(viewModel =>
            {
                viewModel.CourseName = course.Name;
                viewModel.CourseUrl = course.RedirectUrl;
                viewModel.Credentials = encryptService.EncryptString(account.Login + ":" + account.Password);
            });
        }
    }
}
