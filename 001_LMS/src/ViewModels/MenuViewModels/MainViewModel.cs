/*
 * Drives the app's side menu. The constructor reads the network state and subscribes to sync
 * status, reachability and course-open messages, and only then builds the menu, because the
 * support item takes its IsEnabled from IsOnline at build time. Selecting an item updates the
 * selected top-level item and child, closes the menu and runs the item's action, which mostly
 * swaps the detail page to CoursesViewModel with a course filter and then sets Title. Network
 * changes re-enable online-only items and trigger a sync of current training, and
 * UnSubscribeAllEvents detaches the handlers on logout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using LMS.Constants;
using LMS.Helpers;
using LMS.Interfaces;
using LMS.Models.AppModels;
using LMS.Models.Enums;
using LMS.ViewModels.DetailsViewModels;
using Xamarin.Forms;
using LMS.Resources;
using LMS.Services;
using Xamarin;
using Application = Xamarin.Forms.Application;

namespace LMS.ViewModels.MenuViewModels
{
    public class MainViewModel : ViewModelBase
    {
        private List<MenuItemViewModel> _masterPageItems;

        private readonly IAccountService _accountService;
        private readonly IImageService _imageService;
        private readonly ISynchronizationService _synchronizationService;
        private readonly ICourseService _courseService;
        private readonly IEncryptService _encryptService;
        private readonly INavigator _navigator;
        private readonly IDialogProvider _dialogProvider;
        private readonly INetwork _network;

        private bool _isInternetEnable;
        private bool _isSynced;
        private NetworkStatus _connectionStatus;
        private bool _isPresented;
        /// <summary>
        /// The Current training child, reselected when a network change triggers a sync.
        /// </summary>
        private ChildMenuItemViewModel _refreshItem;

        public MainViewModel(IAccountService accountService, IImageService imageService,
            ISynchronizationService synchronizationService, ICourseService courseService,
            IEncryptService encryptService, INavigator navigator, IDialogProvider dialogProvider, INetwork network)
        {
            _accountService = accountService;
            _imageService = imageService;
            _synchronizationService = synchronizationService;
            _courseService = courseService;
            _encryptService = encryptService;
            _navigator = navigator;
            _dialogProvider = dialogProvider;
            _network = network;

            CheckInternetConnection();
            // Async void: the MessagingCenter subscriptions are added only after GetSyncStatus
            // completes, so they may not exist yet when the constructor returns.
            CheckSyncStatus();
            SubscribeToNotificationsEvent();

            InitializeView();

            SelectItemCommand = new Command<BaseMenuItemViewModel>(SelectItem, CanSelectItem);
        }

        public ICommand SelectItemCommand { get; set; }

        public List<MenuItemViewModel> MasterPageItems
        {
            get { return _masterPageItems; }
            private set { SetProperty(ref _masterPageItems, value); }
        }

        #region SelectItme

        /// <summary>
        /// A parent with children only toggles its expansion. A parent without children is selected
        /// itself if CanBeSelected; otherwise its ItemToSelect child is selected, which Sync uses
        /// to keep Current training highlighted. A child is highlighted only when its parent can be
        /// selected. In every action case, the menu closes before the action runs.
        /// </summary>
        private void SelectItem(BaseMenuItemViewModel baseMenuItemViewModel)
        {
            if (baseMenuItemViewModel.IsParentItem)
            {
                var menuItem = (MenuItemViewModel)baseMenuItemViewModel;
                if (!menuItem.ChildItems.IsNullOrEmpty())
                {
                    menuItem.IsExpanded = !menuItem.IsExpanded;
                    return;
                }
                if (menuItem.CanBeSelected)
                {
                    DeselectMenuItem();
                    menuItem.IsSelected = true;
                }
                else if (menuItem.ItemToSelect != null)
                {
                    SelectChildItem(menuItem.ItemToSelect);
                }
                IsPresented = false;
                menuItem.DetailPageCommandAction();
                return;
            }
            // Any item that is not a parent is treated as a ChildMenuItemViewModel with a
            // ParentItem.
            var childMenuItem = (ChildMenuItemViewModel)baseMenuItemViewModel;
            if (childMenuItem.ParentItem.CanBeSelected)
            {
                SelectChildItem(childMenuItem);
            }
            IsPresented = false;
            childMenuItem.DetailPageCommandAction();
        }

        private void SelectChildItem(ChildMenuItemViewModel menuItem)
        {
            DeselectMenuItem();
            menuItem.IsSelected = true;
            menuItem.ParentItem.IsSelected = true;
        }

        /// <summary>
        /// Child items are always selectable; top-level items only while IsEnabled, which for
        /// Support follows the network state.
        /// </summary>
        private bool CanSelectItem(BaseMenuItemViewModel baseMenuItemViewModel)
        {
            return !baseMenuItemViewModel.IsParentItem || ((MenuItemViewModel)baseMenuItemViewModel).IsEnabled;
        }

        #endregion

        #region Bind

        public bool IsSynced
        {
            get { return _isSynced; }
            set { SetProperty(ref _isSynced, value); }
        }

        public bool IsPresented
        {
            get { return _isPresented; }
            set { SetProperty(ref _isPresented, value); }
        }

        public bool IsOnline
        {
            get { return _isInternetEnable; }
            set { SetProperty(ref _isInternetEnable, value); }
        }

        #endregion

        /// <summary>
        /// Waits for the image service before showing the current training list; the constructor
        /// does not call this, so a caller must.
        /// </summary>
        public async void Initialize()
        {
            await _imageService.InitImageService();
            SetCurrentTrainingCourses();
        }

        /// <summary>
        /// Initially My training and its Current training child are the selected pair, which
        /// DeselectMenuItem relies on to find something selected.
        /// </summary>
        private void InitializeView()
        {
            var currentTrainingItem = new ChildMenuItemViewModel
            {
                IsSelected = true,
                Title = AppResources.CurrentTrainingMenuItem,
                DetailPageCommandAction = () =>
                {
                    SetCurrentTrainingCourses();
                }
            };
            _refreshItem = currentTrainingItem;
            // Top-level items: My training with seven filter children, Sync, Settings, Support and
            // Sign out. Sync has no CanBeSelected, so choosing it highlights Current training
            // through ItemToSelect; Support is enabled only when online; Sign out shows the
            // current user's name in brackets.
            MasterPageItems = new List<MenuItemViewModel>
            {
                new MenuItemViewModel
                {
                    Title = AppResources.MyTrainingMenuItem,
                    IconSource = "MyTraining.png",
                    IsEnabled = true,
                    IsSelected = true,
                    CanBeSelected = true,
                    ChildItems = new List<ChildMenuItemViewModel>
                    {
                        currentTrainingItem,
                        new ChildMenuItemViewModel
                        {
                            Title = AppResources.InProgressMenuItem,
                            DetailPageCommandAction = SetInProgressCourses
                        },
                        new ChildMenuItemViewModel
                        {
                            Title = AppResources.AllMenuItem,
                            DetailPageCommandAction = SetAllCourses
                        },
                        new ChildMenuItemViewModel
                        {
                            Title = AppResources.CompletedMenuItem,
                            DetailPageCommandAction = SetCompletedCourses
                        },
                        new ChildMenuItemViewModel
                        {
                            Title = AppResources.EndedMenuItem,
                            DetailPageCommandAction = SetEndedCourses
                        },
                        new ChildMenuItemViewModel
                        {
                            Title = AppResources.PendingMenuItem,
                            DetailPageCommandAction = SetPendingCourses
                        },
                        new ChildMenuItemViewModel
                        {
                            Title = AppResources.DownloadedMenuItem,
                            DetailPageCommandAction = SetDownloadedCourses
                        }
                    }
                },
                new MenuItemViewModel
                {
                    Title = AppResources.SyncMenuItem,
                    IconSource = "SyncWhite.png",
                    DetailPageCommandAction = SetAllCoursesWithSync,
                    ItemToSelect = currentTrainingItem,
                    IsEnabled = true
                },
                new MenuItemViewModel
                {
                    Title = AppResources.SettingsMenuItem,
                    IconSource = "SettingsWhite.png",
                    IsEnabled = true,
                    CanBeSelected = true,
                    DetailPageCommandAction = OpenSettingsView
                },
                new MenuItemViewModel
                {
                    Title = AppResources.SupportMenuItem,
                    OnlineImage = "HelpWhite.png",
                    OfflineImage = "HelpGrey.png",
                    DetailPageCommandAction = OpenSupportUrl,
                    IsOnlyOnline = true,
                    IsEnabled = IsOnline
                },
                new MenuItemViewModel
                {
                    Title = AppResources.SignOutMenuItem ?? "",
                    AdditionalTitle = "(" + _accountService.GetCurrentUser().UserName + ")",
                    IconSource = "SignOut.png",
                    DetailPageCommandAction = LogoutCurrentUser,
                    IsEnabled = true
                }
            };
        }

        #region MenuItemHandlers

        /// <summary>
        /// Menu entry point: sorts to Current training first, then refreshes.
        /// </summary>
        private async void SetAllCoursesWithSync()
        {
            await SetAllCoursesWithSync(false);
        }

        /// <summary>
        /// When sortAfterRefresh is false, the Current training filter is applied before the
        /// refresh; when it is true, the early sort is skipped and the flag is passed on to
        /// RefreshCoursesCommand. An InvalidOperationException raised while changing the page or
        /// refreshing is reported to Insights along with the current main page instead of
        /// propagating.
        /// </summary>
        private async Task SetAllCoursesWithSync(bool sortAfterRefresh)
        {
            try
            {
                await _navigator.ChangeDetailPage<CoursesViewModel>(vm =>
                {
                    if (!sortAfterRefresh)
                    {
                        vm.SortCoursesByStatus(VisibleCourseType.CurrentTraining);
                    }
                    vm.RefreshCoursesCommand.Execute(sortAfterRefresh);
                });
                Title = AppResources.CurrentTrainingMenuItem;
            }
            catch (InvalidOperationException exception)
            {
                Insights.Report(exception, "mainPage", Application.Current.MainPage.ToString(), Insights.Severity.Error);
            }
        }

        private async void SetCurrentTrainingCourses()
        {
            await SortCoursesByStatus(VisibleCourseType.CurrentTraining);
            Title = AppResources.CurrentTrainingMenuItem;
        }

        private async void SetPendingCourses()
        {
            await SortCoursesByStatus(VisibleCourseType.Pending);
            Title = AppResources.PendingMenuItem;
        }

        private async void SetEndedCourses()
        {
            await SortCoursesByStatus(VisibleCourseType.Ended);
            Title = AppResources.EndedMenuItem;
        }

        private async void SetAllCourses()
        {
            await SortCoursesByStatus(VisibleCourseType.All);
            Title = AppResources.AllMenuItem;
        }

        private async void SetInProgressCourses()
        {
            await SortCoursesByStatus(VisibleCourseType.InProgress);
            Title = AppResources.InProgressMenuItem;
        }

        private async void SetCompletedCourses()
        {
            await SortCoursesByStatus(VisibleCourseType.Completed);
            Title = AppResources.CompletedMenuItem;
        }

        private async void SetDownloadedCourses()
        {
            await SortCoursesByStatus(VisibleCourseType.Downloaded);
            Title = AppResources.DownloadedMenuItem;
        }

        /// <summary>
        /// Replaces the detail page with a CoursesViewModel and applies the filter inside its
        /// initializer; each Set...Courses handler awaits this, then updates Title.
        /// </summary>
        private async Task<CoursesViewModel> SortCoursesByStatus(VisibleCourseType visibleCourseType)
        {
            return await _navigator.ChangeDetailPage<CoursesViewModel>(p =>
            {
                p.SortCoursesByStatus(visibleCourseType);
            });
        }

        private async void OpenSettingsView()
        {
            // No initializer is passed, so the settings view model is shown as created.
            await _navigator.ChangeDetailPage<SettingsViewModel>(null);
            Title = AppResources.SettingsMenuItem;
        }

        private void OpenSupportUrl()
        {
            // Opens a fixed help article through Device.OpenUri, outside the app.
            Device.OpenUri(new Uri("https://help.example/hc/en-us/articles/mobile-app-user-guide"));
        }

        #endregion
        /// <summary>
        /// Relies on a top-level item being selected and, when that item has children, on one
        /// selected child; First throws if either is missing. Items without ChildItems, such as
        /// Settings, skip the child step.
        /// </summary>
        private void DeselectMenuItem()
        {
            var menuItem = MasterPageItems.First(item => item.IsSelected);
            if (menuItem.ChildItems != null)
            {
                menuItem.ChildItems.First(item => item.IsSelected).IsSelected = false;
            }
            menuItem.IsSelected = false;
        }

        /// <summary>
        /// On Windows the user must confirm, Logout(true) is used, handlers stay attached and no
        /// page change happens here. Elsewhere the user is logged out at once, all handlers are
        /// detached and the start page becomes the main page.
        /// </summary>
        private void LogoutCurrentUser()
        {
            if (Device.OS == TargetPlatform.Windows)
            {
                LogoutUserWindows();
                return;
            }
            _accountService.Logout(false);
            UnSubscribeAllEvents();
            _navigator.ChangeMainPage<StartViewModel>(null);
        }

        private async void LogoutUserWindows()
        {
            bool decided = await _dialogProvider.DisplayAlert(AppResources.LogoutButton, AppResources.WindowsLogoutText,
                AppResources.OK, AppResources.CancelText);
            if (decided)
            {
                _accountService.Logout(true);
            }
        }

        private async void CheckSyncStatus()
        {
            IsSynced = await _synchronizationService.GetSyncStatus();
            // The sync service and the SCORM player both post the same SyncStatusArgs message;
            // either one updates IsSynced.
            MessagingCenter.Subscribe<SynchronizationService, bool>(this, AppConstants.SyncStatusArgs, (service, isSynced) =>
            {
                IsSynced = isSynced;
            });
            MessagingCenter.Subscribe<PlayScormViewModel, bool>(this, AppConstants.SyncStatusArgs, (service, isSynced) =>
            {
                IsSynced = isSynced;
            });
        }

        /// <summary>
        /// Stores the starting status in _connectionStatus so that ReachabilityChanged can tell
        /// whether the online state really flipped.
        /// </summary>
        private void CheckInternetConnection()
        {
            _connectionStatus = _network.InternetConnectionStatus();
            IsOnline = IsReachableNetworkState(_connectionStatus);
            _network.ReachabilityChanged += ReachabilityChanged;
        }

        /// <summary>
        /// Updates IsOnline and the online-only items, then compares reachability with the previous
        /// status. Only a flip between reachable and NotReachable triggers a resync, and on Android
        /// only while the app is active. Example: on Android, active, going offline gives
        /// SetAllCoursesWithSync(true), so the list is refreshed before sorting; coming back online
        /// passes false. A change between two reachable statuses refreshes nothing.
        /// _connectionStatus is updated last so the comparison sees the old value.
        /// </summary>
        private void ReachabilityChanged(NetworkStatus status)
        {
            bool isNewStateOnline = IsReachableNetworkState(status);
            IsOnline = isNewStateOnline;
            foreach (var item in MasterPageItems.Where(item => item.IsOnlyOnline))
            {
                item.IsEnabled = IsOnline;
            }
            bool isOldStateOnline = IsReachableNetworkState(_connectionStatus);
            if ((App.IsAppActive || Device.OS != TargetPlatform.Android) && isNewStateOnline != isOldStateOnline)
                Device.BeginInvokeOnMainThread(async () =>
                {
                    SelectChildItem(_refreshItem);
                    await SetAllCoursesWithSync(!isNewStateOnline && Device.OS == TargetPlatform.Android);
                });
            _connectionStatus = status;
        }

        private bool IsReachableNetworkState(NetworkStatus status)
        {
            // Any status other than NotReachable counts as online.
            return status != NetworkStatus.NotReachable;
        }


        /// <summary>
        /// Handles a request to open a course by id. When offline, no lookup is made and the course
        /// counts as unavailable. The course must be enrolled, not Locked, not deleted, not ended,
        /// published and not pending; otherwise an attention alert is shown. An available course
        /// opens in the app or in the browser, following the user's OpenCourseInApp setting.
        /// </summary>
        private void SubscribeToNotificationsEvent()
        {
            MessagingCenter.Subscribe<App, Guid>(this, AppConstants.CourseOpenEventMessage, async (app, courseId) =>
            {
                var course = IsOnline ? await _courseService.GetCourse(courseId) : null;
                if (course == null || course.IsDeleted || course.IsEnded || !course.IsPublished || course.IsPending || 
                    !course.IsEnrolled || course.Status == CourseStatusEnum.Locked)
                {
                    await _dialogProvider.DisplayAlert(AppResources.AttentionMessage, AppResources.CourseIsNotLongerAvailable,
                        AppResources.CancelText);
                    return;
                }
                if (_accountService.GetCurrentUser().OpenCourseInApp)
                {
                    await _navigator.Push<CourseDetailsViewModel>(viewModel => viewModel.Course = course, true);
                }
                else
                {
                    await OpenCourseHelper.OpenInBrowser(course, _navigator, _accountService.GetCurrentUser(),
                        _encryptService, _dialogProvider, IsOnline);
                }
            });
        }

        public void UnSubscribeAllEvents()
        {
            // Removes the reachability handler and all three MessagingCenter subscriptions made at
            // construction.
            _network.ReachabilityChanged -= ReachabilityChanged;
            MessagingCenter.Unsubscribe<App, Guid>(this, AppConstants.CourseOpenEventMessage);
            MessagingCenter.Unsubscribe<SynchronizationService, bool>(this, AppConstants.SyncStatusArgs);
            MessagingCenter.Unsubscribe<PlayScormViewModel, bool>(this, AppConstants.SyncStatusArgs);
        } 
    }
}
