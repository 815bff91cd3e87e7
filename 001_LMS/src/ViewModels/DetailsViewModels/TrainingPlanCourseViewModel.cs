/*
 * Row view model for one course inside a training plan list. The constructor stores the course and
 * the network status captured at that moment, derives the row's progress width, status icon, name
 * and disabled state, and then creates OpenCommand, whose CanExecute follows IsDisabled. Opening
 * first checks that the course is available and shows a warning if it is not. An available course
 * is pushed onto a CourseDetailsViewModel page or opened in the browser, depending on the current
 * user's OpenCourseInApp setting.
 */
using LMS.Helpers;
using LMS.Interfaces;
using LMS.Models.AppModels;
using LMS.Models.Enums;
using LMS.Resources;
using Xamarin.Forms;

namespace LMS.ViewModels.DetailsViewModels
{
    public class TrainingPlanCourseViewModel : BaseDetailsChildViewModel
    {
        private readonly INavigator _navigator;
        private readonly IDialogProvider _dialogProvider;
        private readonly IEncryptService _encryptService;
        private readonly IAccountService _accountService;
        private TrainingPlanCourse _course;
        private readonly NetworkStatus _networkStatus;

        public TrainingPlanCourseViewModel(TrainingPlanCourse course, NetworkStatus networkStatus,
            INavigator navigator, IDialogProvider dialogProvider, IAccountService accountService, 
            IEncryptService encryptService)
        {
            _navigator = navigator;
            _dialogProvider = dialogProvider;
            _encryptService = encryptService;
            _networkStatus = networkStatus;
            _accountService = accountService;
            Course = course;

            Initialize();

            OpenCommand = new Command(OpenCourse, CanOpenCourseExecute);
        }

        private void Initialize()
        {
            // Width is the completion fraction: 0.5 for InProgress, 1 for Completed and 0 for
            // NotStarted, Locked or any other status, which gives Rectangle(0, 0, 0.5, 1) for a
            // course in progress.
            var progress = GetCourseProgress(Course.Course.Status);
            ProgressFrame = new Rectangle(0, 0, progress, 1);
            StatusImage = GetStatusImage(Course.Course.Status);
            Name = Course.Course.Name;
            bool isNonScormCourse = !Course.Course.IsScormCourse;
            // Non-SCORM courses need the network, so they are disabled when the status captured at
            // construction is NotReachable; SCORM courses stay enabled offline.
            IsDisabled = isNonScormCourse && _networkStatus == NetworkStatus.NotReachable;
        }

        private string GetStatusImage(CourseStatusEnum courseStatus)
        {
            switch(courseStatus)
            {
                case CourseStatusEnum.NotStarted:
                    return "PlayWhite.png";
                case CourseStatusEnum.InProgress:
                    return "PauseWhite.png";
                case CourseStatusEnum.Completed:
                    return "OkWhite.png";
                case CourseStatusEnum.Locked:
                    return "LockedWhite.png";
                default:
                    return "PlayWhite.png";
            }
        }

        public TrainingPlanCourse Course
        {
            get { return _course; }
            set { SetProperty(ref _course, value); }
        }

        private double GetCourseProgress(CourseStatusEnum courseStatus)
        {
            switch(courseStatus)
            {
                case CourseStatusEnum.NotStarted:
                    return 0;
                case CourseStatusEnum.InProgress:
                    return 0.5;
                case CourseStatusEnum.Completed:
                    return 1;
                default:
                    return 0;
            }
        }

        private bool CanOpenCourseExecute()
        {
            return !IsDisabled;
        }

        private async void OpenCourse()
        {
            if (!IsCourseAvailable)
            {
                await _dialogProvider.DisplayAlert(AppResources.AttentionMessage, 
                    CourseDisableStatusHelper.GetWarningMessage(Course.Course), AppResources.CancelText);
                return;
            }
            // IsRefreshing makes IsCourseAvailable false, so a repeat tap during opening takes the
            // warning branch instead of opening a second time.
            IsRefreshing = true;
            if (_accountService.GetCurrentUser().OpenCourseInApp)
            {
                await _navigator.Push<CourseDetailsViewModel>(viewModel => viewModel.Course = Course.Course, true);
            }
            else
            {
                // The online flag comes from the construction-time status, not from a fresh check.
                await  OpenCourseHelper.OpenInBrowser(Course.Course, _navigator, _accountService.GetCurrentUser(), _encryptService, 
                    _dialogProvider, _networkStatus != NetworkStatus.NotReachable);
            }
            IsRefreshing = false;
        }

        /// <summary>
        /// Every check must pass: enrolled, not Locked, not already opening, not deleted, not
        /// ended, published and not pending.
        /// </summary>
        private bool IsCourseAvailable
        {
            get
            {
                var course = Course.Course;
                return course.IsEnrolled && course.Status != CourseStatusEnum.Locked && !IsRefreshing &&
                       !course.IsDeleted && !course.IsEnded && course.IsPublished && !course.IsPending;
            }
        }
    }
}
