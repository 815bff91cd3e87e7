/*
 * Details page for a single course. LoadCourse either refreshes the course content or downloads it
 * through the course service, replaces Course with the result, and rebuilds Items as one child
 * view model per Scorm entry, built by the injected factory from the course's download state and
 * web service ids. A null result from the service counts as a failure and is handed to the base
 * error dialog. Non-SCORM courses are opened in the browser through OpenCourseHelper instead.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using LMS.Helpers;
using LMS.Interfaces;
using LMS.Models.AppModels;
using LMS.Models.Enums;
using LMS.Resources;
using Xamarin.Forms;
using Course = LMS.Models.AppModels.Course;

namespace LMS.ViewModels.DetailsViewModels
{
    public class CourseDetailsViewModel : BaseDetailsViewModel<Course>
    {
        private readonly Func<Scorm, bool, string, Guid, ScormViewModel> _scormViewModelFactory;
        private readonly ICourseService _courseService;
        private readonly INavigator _navigator;
        private readonly IEncryptService _encryptService;
        private readonly INetwork _network;
        private readonly DAL.Entities.Account _account;

        public ICommand PlayNonScormCourseCommand { get; set; }

        public CourseDetailsViewModel(Func<Scorm, bool, string, Guid, ScormViewModel> scormViewModelFactory,
            ICourseService courseService, IDialogProvider dialogProvider, INavigator navigator,
            IAccountService accountService, IEncryptService encryptService, INetwork network)
            : base(navigator, dialogProvider)
        {
            _scormViewModelFactory = scormViewModelFactory;
            _courseService = courseService;
            _encryptService = encryptService;
            _network = network;
            ItemsName = AppResources.LearningModulesTitle;
            _account = accountService.GetCurrentUser();
            _navigator = navigator;
            PlayNonScormCourseCommand = new Command(PlayNonScormCourse);
        }

        /// <summary>
        /// Download is offered only for a SCORM course that is not completed, not part of a
        /// training plan and not loading, and that either has an activated license or is already
        /// downloaded. Example: an in-progress SCORM course with status CanDownload on an account
        /// without an activated license gives isActivated false, so the button is off.
        /// </summary>
        protected override void SetEnableDownloading()
        {
            bool isScormCourse = DownloadStatus != CourseDownloadStatusEnum.NonScorm;
            bool isNotCompleted = CourseStatus != CourseStatusEnum.Completed;
            bool isActivated = _account.IsLicenseAcivated || DownloadStatus == CourseDownloadStatusEnum.Downloaded;
            bool isPartOfTrainingPlan = Course.IsPartOfTrainingPlan;
            EnableDownloading = isScormCourse && isNotCompleted && isActivated && !IsLoading && !isPartOfTrainingPlan;
        }

        protected override async Task LoadCourse(bool isUpdating)
        {
            // Guards against overlapping loads; IsLoading also disables downloading while the
            // request runs.
            if (IsLoading) return;
            IsLoading = true;
            var newCourse = isUpdating
                ? await _courseService.GetCourseContent(base.Course)
                : await _courseService.DownloadCourse(base.Course);
            IsLoading = false;
            if (newCourse == null)
            {
                ShowErrorMessage(isUpdating);
                return;
            }
            base.Course = newCourse;
            // With no Scorm entries, the previous Items list is kept.
            if (newCourse.Scorms.IsNullOrEmpty()) return;
            bool isCourseDownloaded = newCourse.DownloadStatus == CourseDownloadStatusEnum.Downloaded;
            base.Items =
                newCourse.Scorms.Select(
                    scorm =>
                        _scormViewModelFactory(scorm, isCourseDownloaded, newCourse.WebServiceCourseId,
                            newCourse.WebServiceEnrollmentId)).Cast<BaseDetailsChildViewModel>().ToList();;
        }

        private async void PlayNonScormCourse()
        {
            if (IsLoading) return;
            await OpenCourseHelper.OpenInBrowser(Course, _navigator, _account, _encryptService, _dialogProvider, 
                _network.InternetConnectionStatus() != NetworkStatus.NotReachable);
        }
    }
}
