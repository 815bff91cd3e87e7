/*
 * Details page for a training plan. It lists the plan's courses as child view models made by the
 * injected factory. LoadCourse either refreshes the plan content or downloads the whole plan, with
 * IsLoading guarding against overlapping loads. The IsLoading flag also feeds the rule that
 * enables the download button.
 */
namespace LMS.ViewModels.DetailsViewModels
{
    using System;
    using System.Linq;
    using System.Threading.Tasks;

    using LMS.DAL.Entities;
    using LMS.Helpers;
    using LMS.Interfaces;
    using LMS.Models.AppModels;
    using LMS.Models.Enums;
    using LMS.Resources;

    using Xamarin.Forms;

    public class TrainingPlanDetailsViewModel : BaseDetailsViewModel<TrainingPlan>
    {
        private readonly Func<TrainingPlanCourse, NetworkStatus, TrainingPlanCourseViewModel> _courseViewModelFactory;

        private readonly ICourseService _courseService;

        private readonly INetwork _network;

        private readonly Account _account;

        #region Constructors

        public TrainingPlanDetailsViewModel(
            Func<TrainingPlanCourse, NetworkStatus, TrainingPlanCourseViewModel> courseViewModelFactory,
            INavigator navigator,
            IDialogProvider dialogProvider,
            IAccountService accountService,
            ICourseService courseService,
            INetwork network)
            : base(navigator, dialogProvider)
        {
            this._courseViewModelFactory = courseViewModelFactory;
            this._courseService = courseService;
            this._network = network;
            this.ItemsName = AppResources.CoursesListTitle;
            // The account is read once at construction, so later license changes are not seen by
            // SetEnableDownloading.
            this._account = accountService.GetCurrentUser();
            this.DownloadCourseCommand = new Command(this.DownloadCourse);
        }

        #endregion

        #region Overrides of ViewModelBase

        public override void OnAppearing()
        {
            base.OnAppearing();
            this.UpdateCourse();
        }

        #endregion

        /// <summary>
        /// Downloading is enabled only for a plan that contains SCORM courses, is not completed and
        /// is not loading, and that either has an activated license or is already downloaded. For
        /// example, a downloaded plan is still enabled with no license, but a Completed plan never
        /// is.
        /// </summary>
        protected override void SetEnableDownloading()
        {
            bool isContainScormCourses = this.Course.IsContainScormCourses;
            bool isCompleted = this.CourseStatus == CourseStatusEnum.Completed;
            bool isLicenseAvailable = this._account.IsLicenseAcivated
                                      || this.DownloadStatus == CourseDownloadStatusEnum.Downloaded;
            this.EnableDownloading = isContainScormCourses && !isCompleted && isLicenseAvailable && !this.IsLoading;
        }

        protected override async Task LoadCourse(bool isUpdating)
        {
            // A second call made while a load is running returns at once without loading anything.
            if (this.IsLoading)
            {
                return;
            }

            this.IsLoading = true;
            TrainingPlan course;

            if (isUpdating)
            {
                course = await this._courseService.GetTrainingPlanContent(this.Course);
            }
            else
            {
                course = await this._courseService.DownloadTrainingPlan(this.Course);
            }

            // Loading is cleared before the result is checked, so the error path does not leave
            // the page stuck in the loading state.
            this.IsLoading = false;

            // A null result or an empty course list shows an error and keeps the previous Course
            // and Items.
            if (course == null || course.Courses.IsNullOrEmpty())
            {
                this.ShowErrorMessage(isUpdating);
                return;
            }

            this.Course = course;
            // The connection status is read once and the same value is passed to every child view
            // model.
            NetworkStatus internetStatus = this._network.InternetConnectionStatus();
            // Each course view model is cast to the base child type so the list fits the Items
            // property shared with other detail pages.
            this.Items =
                course.Courses.Select(
                    trainingPlanCourse =>
                        (BaseDetailsChildViewModel)
                        this._courseViewModelFactory.Invoke(trainingPlanCourse, internetStatus)).ToList();
        }
    }
}
