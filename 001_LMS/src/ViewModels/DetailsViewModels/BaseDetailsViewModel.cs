/*
 * Base view models for a course details page. The non-generic base only exposes events that report
 * course status and download status changes, so listeners can follow a course without knowing its
 * entity type. The generic base holds the course, mirrors its Status and DownloadStatus into
 * bindable properties, and drives loading through the abstract LoadCourse: OnAppearing refreshes
 * with isUpdating true, and DownloadCourseCommand downloads with isUpdating false. Each status
 * change writes back into Course, raises the matching event and asks the subclass to recompute
 * EnableDownloading, so Course must be assigned before any status is set.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using LMS.DAL.Entities;
using LMS.Interfaces;
using LMS.Models.AppModels;
using LMS.Models.Enums;
using LMS.Resources;
using Xamarin.Forms;

namespace LMS.ViewModels.DetailsViewModels
{
    public abstract class BaseDetailsViewModel : ViewModelBase
    {
        public event EventHandler<CourseStatusEventArgs> OnCourseStateChange;
        public event EventHandler<DownloadStatusEventArgs> OnDownloadStatusChange;
        protected void OnCourseStatusChanged(CourseStatusEventArgs e)
        {
            OnCourseStateChange?.Invoke(this, e);
        }

        protected void OnDownloadStatusChanged(DownloadStatusEventArgs e)
        {
            OnDownloadStatusChange?.Invoke(this, e);
        }
    }

    public abstract class BaseDetailsViewModel<T> : BaseDetailsViewModel where T : DbCourse, IDownloadableEntity
    {
        private T _course;

        private readonly INavigator _navigator;
        protected readonly IDialogProvider _dialogProvider;
        

        private CourseDownloadStatusEnum _downloadStatus;
        private CourseStatusEnum _courseStatus;

        public ICommand DownloadCourseCommand { get; set; }

        protected BaseDetailsViewModel(INavigator navigator, IDialogProvider dialogProvider)
        {
            _dialogProvider = dialogProvider;
            _navigator = navigator;
            DownloadCourseCommand = new Command(DownloadCourse);
        }

        public override void OnAppearing()
        {
            base.OnAppearing();
            UpdateCourse();
        }

        protected abstract Task LoadCourse(bool isUpdating);

        /// <summary>
        /// Acts only from CanDownload; setting Downloading first makes a second tap return early
        /// while the load runs. On failure, ShowErrorMessage resets the state so that a retry
        /// passes this check again.
        /// </summary>
        protected async void DownloadCourse()
        {
            if (DownloadStatus != CourseDownloadStatusEnum.CanDownload)
            {
                return;
            }
            DownloadStatus = CourseDownloadStatusEnum.Downloading;

            await LoadCourse(false);
        }

        #region Bind

        public T Course
        {
            get { return _course; }
            set
            {
                SetProperty(ref _course, value);
                // SetProperty has already stored value, so the status setters below write back
                // into the new course; a null value would throw here.
                DownloadStatus = value.DownloadStatus;
                CourseStatus = value.Status;
            }
        }

        private List<BaseDetailsChildViewModel> _items;
        public List<BaseDetailsChildViewModel> Items
        {
            get { return _items; }
            set { SetProperty(ref _items, value); }
        }

        private bool _isLoading;
        public bool IsLoading
        {
            get { return _isLoading; }
            set { SetProperty(ref _isLoading, value);
                // Recomputed on each change so the subclass can fold the loading state into
                // EnableDownloading.
                SetEnableDownloading();
            }
        }

        private bool _enableDownloading;
        public bool EnableDownloading
        {
            get { return _enableDownloading; }
            set { SetProperty(ref _enableDownloading, value); }
        }

        protected abstract void SetEnableDownloading();

        private string _itemsName;
        public string ItemsName
        {
            get { return _itemsName; }
            set { SetProperty(ref _itemsName, value); }
        }

        public CourseDownloadStatusEnum DownloadStatus
        {
            get { return _downloadStatus; }
            set
            {
                SetProperty(ref _downloadStatus, value);
                // Keeps the entity in step with the bindable copy; this reads Course, so Course
                // must not be null when the status is set.
                Course.DownloadStatus = value;
                OnDownloadStatusChanged(new DownloadStatusEventArgs{Status = value});
                SetEnableDownloading();

            }
        }

        public CourseStatusEnum CourseStatus
        {
            get { return _courseStatus; }
            set
            {
                SetProperty(ref _courseStatus, value);
                Course.Status = value;
                OnCourseStatusChanged(new CourseStatusEventArgs{Status = value});
                SetEnableDownloading();
            }
        } 

        #endregion

        /// <summary>
        /// Failed update: Retry reloads and Cancel pops the page. Failed download: the status goes
        /// back to CanDownload before the alert, so a Retry passes DownloadCourse's guard; Cancel
        /// leaves the course downloadable.
        /// </summary>
        protected async void ShowErrorMessage(bool isUpdating)
        {
            if (isUpdating)
            {
                bool decided = await _dialogProvider.DisplayAlert(AppResources.ErrorMessage, AppResources.UpdateErroMessage,
                    AppResources.RetryText, AppResources.CancelText);
                if (decided)
                {
                    UpdateCourse();
                }
                else {
                    await _navigator.Pop(true);
                }
            }
            else {
                DownloadStatus = CourseDownloadStatusEnum.CanDownload;
                bool decided = await _dialogProvider.DisplayAlert(AppResources.ErrorMessage, AppResources.DownloadErrorMessage,
                    AppResources.RetryText, AppResources.CancelText);
                if (decided)
                {
                    DownloadCourse();
                }
            }
        }

        protected async void UpdateCourse()
        {
            await LoadCourse(true);
        }
    }
}
