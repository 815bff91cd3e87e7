/*
 * Loads every course from the course service on a background task, wraps each one in a
 * CourseViewModel built by the injected factory, and shows a filtered subset in Courses based on
 * the selected VisibleCourseType. GetCourses and RefreshCourses refuse to start while IsLoading or
 * IsRefreshing is set, then call LoadCourses. LoadCourses rebuilds _allCourses and
 * _trainingPlansMapping and then applies the current filter through SetCoursesByStatus. When a
 * parent row is expanded or collapsed, OnExpandChanged inserts or removes its child rows in
 * Courses directly and recomputes the row striping. A license exception logs the user out, and any
 * other failure empties the list and shows an error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;
using LMS.Helpers;
using LMS.Interfaces;
using LMS.Models.AppModels;
using LMS.Models.Enums;
using LMS.Resources;

namespace LMS.ViewModels
{
	public class CoursesViewModel : ViewModelBase
	{
		private readonly ICourseService _courseService;

		private readonly IAccountService _accountService;

		private readonly IDialogProvider _dialogProvider;

		private readonly INavigator _navigator;

		private readonly INetwork _network;

		private readonly IEncryptService _encryptService;

		private readonly IAnimationService _animationService;

		/// <summary>
		/// Builds one row view model per model course; the network status passed in is read once
		/// per load.
		/// </summary>
		private readonly Func<Course, NetworkStatus, CourseViewModel> _courseViewModelFactory;

		private bool _isLoading;

		private bool _isRefreshing;

		/// <summary>
		/// Full unfiltered result of the last load, and Courses is always a filtered copy of it; it
		/// stays null until LoadCourses assigns it.
		/// </summary>
		private List<CourseViewModel> _allCourses;

		private ObservableRangeCollection<CourseViewModel> _courses;

		/// <summary>
		/// Maps each VisibleCourseType to its page title. SortCoursesByStatus and RefreshCourses
		/// index it directly, so a type with no entry throws KeyNotFoundException.
		/// </summary>
		private Dictionary<VisibleCourseType, string> _titleDictionary;

		private VisibleCourseType _visibleCoursesType;

		private bool _isCourseLoading;

		/// <summary>
		/// Occurs when on scroll to top
		/// need to reload info
		/// </summary>
		public event EventHandler OnScrollToTop;

		/// <summary>
		/// Gets or sets the refresh courses command.
		/// </summary>
		/// <value>
		/// The refresh courses command.
		/// </value>
		public ICommand RefreshCoursesCommand { get; set; }

		/// <summary>
		/// Initializes a new instance of the <see cref="CoursesViewModel"/> class.
		/// </summary>
		/// <param name="courseService">The course service.</param>
		/// <param name="accountService">The account service.</param>
		/// <param name="dialogProvider">The dialog provider.</param>
		/// <param name="navigator">The navigator.</param>
		/// <param name="network">The network.</param>
		/// <param name="encryptService">The encrypt service.</param>
		/// <param name="animationService">The animation service.</param>
		/// <param name="courseViewModelFactory">The course view model factory.</param>
		public CoursesViewModel(
			ICourseService courseService,
			IAccountService accountService,
			IDialogProvider dialogProvider,
			INavigator navigator,
			INetwork network,
			IEncryptService encryptService,
			IAnimationService animationService,
			Func<Course, NetworkStatus, CourseViewModel> courseViewModelFactory)
		{
			Title = AppResources.CurrentTrainingMenuItem;

			_courseService = courseService;

			_accountService = accountService;

			_dialogProvider = dialogProvider;

			_navigator = navigator;

			_network = network;

			_encryptService = encryptService;

			_animationService = animationService;

			_courseViewModelFactory = courseViewModelFactory;

			// On Windows the refresh command reuses GetCourses, which sets IsLoading and ignores
			// the command parameter. Elsewhere RefreshCourses sets IsRefreshing and accepts a bool
			// that resets the filter.
			RefreshCoursesCommand = Device.OS != TargetPlatform.Windows
				? new Command(RefreshCourses)
				: new Command(GetCourses);

			_visibleCoursesType = VisibleCourseType.CurrentTraining;

			// Courses must exist before any load, because SetCoursesByStatus clears and refills
			// this instance rather than replacing it.
			Courses = new ObservableRangeCollection<CourseViewModel>();

			InitializeTitleDictionary();

			GetCourses();
		}

		/// <summary>
		/// Sorts the courses by status.
		/// </summary>
		/// <param name="status">The status.</param>
		public void SortCoursesByStatus(VisibleCourseType status)
		{
			Title = _titleDictionary[status];

			_visibleCoursesType = status;

			// During a load only the title and type are stored here; LoadCourses applies the
			// stored type when it finishes, so the selection still takes effect.
			if (!IsLoading)
			{
				SetCoursesByStatus();

				OnScrollToTop?.Invoke(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Gets or sets the courses.
		/// </summary>
		/// <value>
		/// The courses.
		/// </value>
		public ObservableRangeCollection<CourseViewModel> Courses
		{
			get { return _courses; }
			set
			{
				SetProperty(ref _courses, value);
				// This updates IsListEmpty only when the whole collection is replaced;
				// SetCoursesByStatus sets it separately after refilling.
				IsListEmpty = value.IsNullOrEmpty();
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether this instance is loading.
		/// </summary>
		/// <value>
		/// <c>true</c> if this instance is loading; otherwise, <c>false</c>.
		/// </value>
		public bool IsLoading
		{
			get { return _isLoading; }
			set { SetProperty(ref _isLoading, value); }
		}

		private bool _isListEmpty;

		/// <summary>
		/// Gets or sets a value indicating whether this instance is course list empty.
		/// </summary>
		/// <value>
		/// <c>true</c> if this instance is course list empty; otherwise, <c>false</c>.
		/// </value>
		public bool IsListEmpty
		{
			get { return _isListEmpty; }
			set { SetProperty(ref _isListEmpty, value); }
		}

		/// <summary>
		/// Gets or sets a value indicating whether this instance is course loading.
		/// </summary>
		/// <value>
		/// <c>true</c> if this instance is course loading; otherwise, <c>false</c>.
		/// </value>
		public bool IsCourseLoading
		{
			get { return _isCourseLoading; }
			set { SetProperty(ref _isCourseLoading, value); }
		}

		/// <summary>
		/// Gets or sets a value indicating whether this instance is refreshing.
		/// </summary>
		/// <value>
		/// <c>true</c> if this instance is refreshing; otherwise, <c>false</c>.
		/// </value>
		public bool IsRefreshing
		{
			get { return _isRefreshing; }
			set { SetProperty(ref _isRefreshing, value); }
		}

		private void InitializeTitleDictionary()
		{
			_titleDictionary = new Dictionary<VisibleCourseType, string> {
				{ VisibleCourseType.CurrentTraining, AppResources.CurrentTrainingMenuItem },
				{ VisibleCourseType.All, AppResources.AllMenuItem },
				{ VisibleCourseType.InProgress, AppResources.InProgressMenuItem },
				{ VisibleCourseType.Completed, AppResources.CompletedMenuItem },
				{ VisibleCourseType.Downloaded, AppResources.DownloadedMenuItem },
				{ VisibleCourseType.Pending, AppResources.PendingMenuItem },
				{ VisibleCourseType.Ended, AppResources.EndedMenuItem }
			};
		}

		private async void GetCourses()
		{
			// If either flag is set, a load is already running, so this request is dropped rather
			// than queued.
			if (IsRefreshing || IsLoading)
			{
				return;
			}

			IsLoading = true;

			await LoadCourses();

			IsLoading = false;
		}

		private async void RefreshCourses(object sortAfterRefresh)
		{
			if (IsRefreshing || IsLoading)
			{
				return;
			}

			// The parameter is a boxed bool. True resets both filter and title to CurrentTraining
			// before reloading, while null or false keeps the current filter.
			if (sortAfterRefresh != null && (bool)sortAfterRefresh)
			{
				Title = _titleDictionary[VisibleCourseType.CurrentTraining];
				_visibleCoursesType = VisibleCourseType.CurrentTraining;
			}

			IsRefreshing = true;

			await LoadCourses();

			IsRefreshing = false;
		}

		private async System.Threading.Tasks.Task LoadCourses()
		{
			try
			{
				// The service call and view-model creation run on a thread pool thread. Filtering
				// into the bound Courses collection happens after the await, outside Task.Run.
				await System.Threading.Tasks.Task.Run(async () =>
				{
					var trainingsResult = await _courseService.GetAllCourses();

					// Handlers are detached from the old rows before _allCourses is replaced, so
					// stale rows can no longer insert into or remove from Courses.
					UnsubscribeOnCourseEvents(_allCourses);

					var networkStatus = _network.InternetConnectionStatus();

					_allCourses = trainingsResult.AllCourses
						.Select(course => _courseViewModelFactory(course, networkStatus))
						.ToList();

					_trainingPlansMapping = trainingsResult.TrainingPlansMapping;

					SubscribeOnCourseEvents(_allCourses);
				});

				SetCoursesByStatus();
			}
			catch (CloudNotValidLicenseException)
			{
				// On Windows the alert is shown before logging out. Elsewhere the main page is
				// swapped to the start page, which then shows the same message.
				if (Device.OS == TargetPlatform.Windows)
				{
					await _dialogProvider.DisplayAlert(AppResources.ErrorMessage, AppResources.NotValidLicenseError, AppResources.OK);
					_accountService.Logout(true);
				}
				else
				{
					_accountService.Logout(false);
					_navigator.ChangeMainPage<StartViewModel>(viewModel => viewModel.ShowErrorAlert(AppResources.NotValidLicenseError));
				}
			}
			catch (Exception)
			{
				// An empty list lets SetCoursesByStatus clear the display instead of working on a
				// null or stale list.
				_allCourses = new List<CourseViewModel>();
				SetCoursesByStatus();
				await _dialogProvider.DisplayAlert(AppResources.ErrorMessage, AppResources.DefaultErrorMessage, AppResources.CancelText);
			}
		}

		private void SetCoursesByStatus()
		{
			List<CourseViewModel> finalList = null;
			IEnumerable<CourseViewModel> tempResultList = null;

			// Each VisibleCourseType selects one filter. Downloaded is defined inline as
			// downloaded and not pending.
			switch (_visibleCoursesType)
			{
				case VisibleCourseType.All:
					tempResultList = _allCourses.Where(DashboardFilters.AllTabFilter);
					break;
				case VisibleCourseType.CurrentTraining:
					tempResultList = _allCourses.Where(DashboardFilters.CurrentTrainingTabFilter);
					break;
				case VisibleCourseType.Downloaded:
					tempResultList = _allCourses.Where(c => c.Course.DownloadStatus == CourseDownloadStatusEnum.Downloaded && !c.Course.IsPending);
					break;
				case VisibleCourseType.InProgress:
					tempResultList = _allCourses.Where(DashboardFilters.InProgressTabFilter);
					break;
				case VisibleCourseType.Completed:
					tempResultList = _allCourses.Where(DashboardFilters.CompletedTabFilter);
					break;
				case VisibleCourseType.Pending:
					tempResultList = _allCourses.Where(DashboardFilters.PendingTabFilter);
					break;
				case VisibleCourseType.Ended:
					tempResultList = _allCourses.Where(DashboardFilters.EndedTabFilter);
					break;
			}

			// The filtered list is materialized once because the next step checks every course
			// against this same list.
			var tempList = tempResultList.ToList();

			// Courses that are not part of a training plan are always kept. A plan member is
			// dropped when DashboardFilters.IsIncludedInTrainingPlan, given its id, the plan
			// mapping and this filtered list, returns true.
			finalList = tempList
				.Where(c => !c.Course.IsPartOfTrainingPlan || !DashboardFilters.IsIncludedInTrainingPlan(c.Course.WebServiceCourseId, _trainingPlansMapping, tempList))
				.ToList();

			// The rebuilt list holds no inserted child rows, so any expanded flag is cleared to
			// keep expansion state matching the contents.
			ResetExpand(finalList);

			SetEvenRows(finalList);

			IsListEmpty = finalList.IsNullOrEmpty();
			Courses.Clear();
			Courses.AddRange(finalList);
		}

		private void SetEvenRows(IList<CourseViewModel> courses)
		{
			if (courses.IsNullOrEmpty())
			{
				return;
			}

			// Only top-level rows flip the flag, and a child row copies the current value, so a
			// parent and its children share one stripe. For example, parent A, child A1, then
			// parent B gives true, true, false.
			bool isEven = false;

			foreach (var course in courses)
			{
				if (!course.IsChildCourse)
				{
					isEven = !isEven;
				}
				course.IsEvenRow = isEven;
			}
		}

		private void ResetExpand(IList<CourseViewModel> courses)
		{
			if (courses.IsNullOrEmpty())
			{
				return;
			}

			foreach (var course in courses.Where(c => c.IsExpanded))
			{
				course.IsExpanded = false;
			}
		}

		private void SubscribeOnCourseEvents(List<CourseViewModel> allCourses)
		{
			if (allCourses.IsNullOrEmpty())
			{
				return;
			}

			foreach (var course in allCourses)
			{
				course.OnExpandChanged += OnExpandChanged;
			}
		}

		private void UnsubscribeOnCourseEvents(List<CourseViewModel> allCourses)
		{
			if (allCourses.IsNullOrEmpty())
			{
				return;
			}

			foreach (var course in allCourses)
			{
				course.OnExpandChanged -= OnExpandChanged;
			}
		}

		private void OnExpandChanged(object sender, IEnumerable<CourseViewModel> courseViewModels)
		{
			// Animation stays off while rows are inserted or removed one at a time, and is turned
			// back on after striping is recomputed.
			_animationService.IsAnimationEnabled = false;

			var parentCourse = (CourseViewModel)sender;

			if (parentCourse.IsExpanded)
			{
				// Children are placed right after the parent in their given order, with index++
				// keeping that order.
				var index = Courses.IndexOf(parentCourse) + 1;
				foreach (var itemToInsert in courseViewModels)
				{
					Courses.Insert(index++, itemToInsert);
				}
			}
			else
			{
				// Removing at the same index once per child deletes the consecutive rows after the
				// parent. This expects the children to sit directly below it, as the insert branch
				// placed them.
				var index = Courses.IndexOf(parentCourse) + 1;
				foreach (var item in courseViewModels)
				{
					Courses.RemoveAt(index);
				}
			}

			// Newly inserted children have not yet taken their parent's stripe, so striping is
			// recomputed across the whole visible list.
			SetEvenRows(Courses);

			_animationService.IsAnimationEnabled = true;
		}

		/// <summary>
		/// Plan mapping from the last successful load, used by SetCoursesByStatus to hide plan
		/// members; null until then.
		/// </summary>
		private Dictionary<string, IEnumerable<string>> _trainingPlansMapping;
	}
}
