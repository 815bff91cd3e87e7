/*
 * Wraps one Course for a list row, works out whether it can be opened, and reacts to taps. The
 * first tap on a training plan loads its child courses through the course service and wraps each
 * with the injected factory. It then raises OnExpandChanged with those children, and later taps
 * only toggle IsExpanded. A tap on any other course, or PlayCourseCommand, shows a warning, opens
 * the course in a browser, or pushes a details page whose state and download events write back
 * into the Course. A details page kept while downloading is pushed again on the next tap.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using LMS.Helpers;
using LMS.Interfaces;
using LMS.Models.AppModels;
using LMS.Models.Enums;
using LMS.Resources;
using LMS.ViewModels.DetailsViewModels;
using Xamarin.Forms;

namespace LMS.ViewModels
{
	public class CourseViewModel : ViewModelBase
	{
		Course _course;
		readonly NetworkStatus _networkStatus;
		readonly INavigator _navigator;
		readonly ICourseService _courseService;
		readonly IDialogProvider _dialogProvider;
		readonly IEncryptService _encryptService;
		readonly Func<Course, NetworkStatus, CourseViewModel> _courseViewModelFactory;
		bool _isEvenRow;
		bool _isEnabled;
		CourseStatusEnum _courseStatus;
		/// <summary>
		/// Details view model kept only while its download status is Downloading, so the next tap
		/// pushes that same instance instead of creating a new page.
		/// </summary>
		BaseDetailsViewModel _existDetails;
		bool _isLoading;
		bool _isChildCourse;
		List<CourseViewModel> _childCourses;
		bool _isExpanded;
		readonly IAccountService _accountService;

		public event EventHandler<IEnumerable<CourseViewModel>> OnExpandChanged;

		public CourseViewModel (Course course,
								  NetworkStatus networkStatus,
								  INavigator navigator,
								  ICourseService courseService,
								  IDialogProvider dialogProvider,
								  IAccountService accountService,
								  IEncryptService encryptService,
								  Func<Course, NetworkStatus, CourseViewModel> courseViewModelFactory)
		{
			_networkStatus = networkStatus;
			_navigator = navigator;
			_courseService = courseService;
			_dialogProvider = dialogProvider;
			_encryptService = encryptService;
			_accountService = accountService;
			_courseViewModelFactory = courseViewModelFactory;
			Course = course;
			PlayCourseCommand = new Command (PlayCourse);
			ExpandTrainingPlanCommand = new Command (ExpandTrainingPlan);
		}

		public ICommand PlayCourseCommand { get; set; }
		public ICommand ExpandTrainingPlanCommand { get; set; }

		public bool IsEvenRow
		{
			get { return _isEvenRow; }
			set { SetProperty (ref _isEvenRow, value); }
		}

		public bool IsLoading {
			get { return _isLoading; }
			set { SetProperty (ref _isLoading, value); }
		}

		public bool IsExpanded {
			get { return _isExpanded; }
			set { SetProperty (ref _isExpanded, value); }
		}

		public bool IsChildCourse
		{
			get { return _isChildCourse; }
			set { SetProperty(ref _isChildCourse, value); }
		}

		public List<CourseViewModel> ChildCourses {
			get { return _childCourses; }
			// The list is stored first, then each assigned child is flagged as a child course.
			set {
				SetProperty (ref _childCourses, value);
				foreach (var childCourseViewModel in value) {
					childCourseViewModel.IsChildCourse = true;
				}
			}
		}

		public CourseStatusEnum CourseStatus
		{
			get { return _courseStatus; }
			set { SetProperty(ref _courseStatus, value); }
		}

		public bool IsEnabled
		{
			get { return _isEnabled; }
			set { SetProperty(ref _isEnabled, value); }
		}

		private void SetEnabled() {
			// Only a course that is neither a training plan nor SCORM counts as offline when the
			// network is NotReachable; network state does not affect the other two kinds here.
			bool isOffline = Course.IsTrainingPlan == false
			              && Course.IsScormCourse == false
			              && _networkStatus == NetworkStatus.NotReachable;
			// Every condition must hold. For example, an enrolled, published, unlocked course that
			// has ended is disabled.
			IsEnabled = Course.IsEnrolled
							&& Course.Status != CourseStatusEnum.Locked
							&& !Course.IsDeleted
							&& !Course.IsEnded
							&& Course.IsPublished
							&& !Course.IsPending && !isOffline;
		}

		public Course Course
		{
			get { return _course; }
			// Each assignment recomputes IsEnabled and copies the status. The constructor sets
			// Course after _networkStatus because SetEnabled reads it.
			set { SetProperty(ref _course, value);
				SetEnabled ();
                CourseStatus = value.Status;
            }
		}

		async void ExpandTrainingPlan() {
			if (Course.IsTrainingPlan) {
			    // Taps are ignored while the first load runs, so the children are not fetched
			    // twice.
			    if (IsLoading) {
			        return;
			    }
				if (ChildCourses == null) {
					// IsExpanded is set before loading so that LoadTrainingPlanCourses raises
					// OnExpandChanged when the results arrive.
					IsExpanded = true;
					IsLoading = true;
					await LoadTrainingPlanCourses ();
					IsLoading = false;
				} else {
					ChangeExpanding ();
				}
			} else {
				PlayCourse ();
			}
		}

		private async void PlayCourse() {
			if (!IsEnabled) {
				await (_dialogProvider.DisplayAlert(AppResources.AttentionMessage, CourseDisableStatusHelper.GetWarningMessage(Course), AppResources.CancelText));
				return;
			}

			// When the current user has OpenCourseInApp set to false, plain courses open in a
			// browser; the last argument passes whether the network is reachable. Training plans
			// always go to the in-app details page.
			if (_accountService.GetCurrentUser().OpenCourseInApp == false && !Course.IsTrainingPlan) {
				await OpenCourseHelper.OpenInBrowser(Course, _navigator, _accountService.GetCurrentUser(), _encryptService, _dialogProvider, _networkStatus != NetworkStatus.NotReachable);
				return;
			}

			if (_existDetails == null) {
				BaseDetailsViewModel courseDetail;
				if (Course.IsTrainingPlan) {
					courseDetail = await _navigator.Push<TrainingPlanDetailsViewModel>(
							m => { m.Course = new TrainingPlan(Course, Course.DownloadStatus); }, true);
				} else {
					courseDetail = await _navigator.Push<CourseDetailsViewModel>(
							m => { m.Course = Course; }, true);
				}

				// Handlers are attached once per newly pushed details page; a state change updates
				// both the bound CourseStatus and the model.
				courseDetail.OnCourseStateChange += (sender, args) => {
					CourseStatus = args.Status;
					Course.Status = CourseStatus;
				};

				courseDetail.OnDownloadStatusChange += (sender, args) => {
					// The page is kept only while downloading; any other status clears it, so the
					// next tap builds a fresh page.
					_existDetails = args.Status == CourseDownloadStatusEnum.Downloading ? courseDetail : null;
					Course.DownloadStatus = args.Status;
				};
			} else {
				await _navigator.Push(_existDetails);
			}
		}

		private async System.Threading.Tasks.Task LoadTrainingPlanCourses ()
		{
			var trainingPlanCourses = await _courseService.GetTrainingPlanCourses (Course.WebServiceCourseId,
				Course.Id);
			// A null result leaves ChildCourses null, so the next tap tries the load again.
			if (trainingPlanCourses != null) {
				// Each child row is built by the factory with this row's network status.
				ChildCourses = trainingPlanCourses.Select (c => _courseViewModelFactory(c.Course, _networkStatus)).ToList ();
			    if (IsExpanded) {
			        OnExpandChanged?.Invoke(this, ChildCourses);
			    }
			}
		}

		void ChangeExpanding() {
			IsExpanded = !IsExpanded;
			// The event carries the cached children on every toggle, whether expanding or
			// collapsing.
			OnExpandChanged?.Invoke (this, ChildCourses);
		}
	}
}
