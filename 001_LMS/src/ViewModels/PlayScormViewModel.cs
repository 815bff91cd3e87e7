/*
 * Backs the SCORM player page: decides which navigation buttons and panels show and where content
 * loads from, and relays player events to the SCORM service. Navigation clicks go through
 * NavigateScorm and script callbacks through ProcessCallback; both feed ParseProcessResult, which
 * replaces the shared Context and may close the page or re-render it as a new page. Callers must
 * set Scorm before IsCourseDownloaded, and Context and AttemptId before any navigation or
 * callback, since those paths read them. Closing happens at most once per instance, guarded by
 * _isAlreadyClosed.
 */
using System;
using System.Windows.Input;
using Garbetro.SCORM.Engine;
using Garbetro.SCORM.Standards.ActivityTree;
using LMS.Constants;
using LMS.DAL.Entities;
using LMS.Interfaces;
using LMS.Models.AppModels;
using LMS.Views;
using Newtonsoft.Json;
using Xamarin.Forms;
using Command = Xamarin.Forms.Command;
using MessagingCenter = Xamarin.Forms.MessagingCenter;

namespace LMS.ViewModels
{
    public class PlayScormViewModel : ViewModelBase
    {
        private bool _isPanelVisible;
        private bool _isContentVisible;
        private bool _isBackButtonVisible;
        private bool _isNextButtonVisible;
        private bool _isExitButtonVisible;
        private bool _isPauseButtonVisible;
        private bool _isTitleVisible;
        private InitResult _initResult;
        private string _jsInject;
        private Scorm _scorm;
        private bool _isCourseDownloaded;
        private readonly IFileService _fileService;
        private readonly IScormService _scormService;
        private readonly INavigator _navigator;
        private readonly IAccountService _accountService;
        private bool _isViewEnable;
        private bool _isFullScreen;
        /// <summary>
        /// Set once this page has been popped or replaced, so later close requests do nothing.
        /// </summary>
        private bool _isAlreadyClosed;

        public PlayScormViewModel(IFileService fileService, IScormService scormService, INavigator navigator, IAccountService accountService)
        {
            // Broadcasts false on AppConstants.SyncStatusArgs with this instance as sender as soon
            // as the player is created.
            MessagingCenter.Send(this, AppConstants.SyncStatusArgs, false);
            _fileService = fileService;
            _scormService = scormService;
            _navigator = navigator;
            _accountService = accountService;
            IsViewEnable = true;
            ChangeFullScreenModeCommand = new Command(ChangeFullScreenMode);
        }


        public int AttemptId { get; set; }
        public IContext Context { get; set; }
        /// <summary>
        /// Navigation button the user clicked that NavigateScorm has not yet handled; null when
        /// none is pending.
        /// </summary>
        public NavigationRequestEnum? ClickedButtonType { get; set; }

        public InitResult InitResult
        {
            get { return _initResult; }
            set
            {
                _initResult = value;
                // Expects a non-null result, since its navigation flags drive every visibility
                // property at once; the field itself raises no change notification.
                SetNavigationVisible(value.AvaliableNavigation);
            }
        }

        public bool IsViewEnable
        {
            get { return _isViewEnable; }
            set { SetProperty(ref _isViewEnable, value); }
        }

        public string ContentPath { get; set; }
        public ICommand PauseClickCommand { get; set; }
        public ICommand ChangeFullScreenModeCommand { get; set; }

        public Scorm Scorm
        {
            get { return _scorm; }
            set { SetProperty(ref _scorm, value); }
        }

        public bool IsPanelVisible
        {
            get { return _isPanelVisible; }
            set { SetProperty(ref _isPanelVisible, value); }
        }

        public bool IsContentVisible
        {
            get { return _isContentVisible; }
            set { SetProperty(ref _isContentVisible, value); }
        }

        public bool IsCourseDownloaded
        {
            get { return _isCourseDownloaded; }
            set
            {
                SetProperty(ref _isCourseDownloaded, value);
                // Reads Scorm, so Scorm must already be set: a downloaded course loads from its
                // local temp folder, otherwise from the handler URL resolved by GetServiceUrl.
                ContentPath = value ? _fileService.GetFullTempPath(Scorm.Id) : GetServiceUrl(Scorm.HandlerUrl);
            }
        }

        private string GetServiceUrl(string handlerUrl)
        {
            var account = _accountService.GetCurrentUser();
            // On-premises accounts need an absolute address: only the scheme, host and port of
            // BaseUrl are kept and handlerUrl is appended, so a base URL with a path such as
            // /api/v1 loses that path. Other service types use handlerUrl unchanged.
            if (account.WebServiceType == LMS.Models.Enums.WebServiceTypeEnum.OnPremService)
            {
                var uri = new Uri(account.BaseUrl);

                return uri.GetLeftPart(UriPartial.Authority) + handlerUrl;
            }
            return handlerUrl;
        }

        public bool IsTitleVisible
        {
            get { return _isTitleVisible; }
            set { SetProperty(ref _isTitleVisible, value); }
        }

        public bool IsBackButtonVisible
        {
            get { return _isBackButtonVisible; }
            set { SetProperty(ref _isBackButtonVisible, value); }
        }

        public bool IsPauseButtonVisible
        {
            get { return _isPauseButtonVisible; }
            set { SetProperty(ref _isPauseButtonVisible, value); }
        }

        public bool IsExitButtonVisible
        {
            get { return _isExitButtonVisible; }
            set { SetProperty(ref _isExitButtonVisible, value); }
        }

        public bool IsNextButtonVisible
        {
            get { return _isNextButtonVisible; }
            set { SetProperty(ref _isNextButtonVisible, value); }
        }

        public string JsInject
        {
            get { return _jsInject; }
            set { SetProperty(ref _jsInject, value); }
        }

        public bool IsFullScreen
        {
            get { return _isFullScreen; }
            set { SetProperty(ref _isFullScreen, value); }
        }

        private void ChangeFullScreenMode()
        {
            IsFullScreen = !IsFullScreen;
        }

        public void NavigateScorm()
        {
            // Without a recorded click there is no request to send.
            if (!ClickedButtonType.HasValue)
            {
                return;
            }
            var processResult = _scormService.NavigateScorm(Context, AttemptId, ClickedButtonType.Value);

            JsInject = ParseProcessResult(processResult);

            // Exit closes the page here; ParseProcessResult skips its own close and render
            // handling while the pending click is Exit.
            if (ClickedButtonType == NavigationRequestEnum.Exit)
            {
                CloseScormPlayer();
            }

            // Cleared only after parsing, so ParseProcessResult still sees which button produced
            // this result.
            ClickedButtonType = null;
        }

        public void CloseScormPlayer()
        {
            if (_isAlreadyClosed)
            {
                return;
            }
            // Marked before dispatch so a second call arriving before the pop runs returns
            // immediately.
            _isAlreadyClosed = true;
            // Navigation is posted to the main thread; the pop happens later, not before this
            // method returns.
            Device.BeginInvokeOnMainThread(async () =>
            {
                await _navigator.Pop(true);
            });
        }

        /// <summary>
        /// Rebuilds the attempt from scratch and replaces this page with a new player instance.
        /// Being async void, its caller ParseProcessResult returns before the rebuild finishes.
        /// </summary>
        private async void RenderAgain()
        {
            // Disables the view while the new context is created and initialised.
            IsViewEnable = false;
            // A downloaded course is built from its local path; otherwise from the attempt, the
            // handler URL and the JSON configuration stored on Scorm.
            var context = IsCourseDownloaded
                          ? await _scormService.CreateContext(_scorm.Path, _scorm.Id, false)
                          : await _scormService.CreateContext(AttemptId, Scorm.HandlerUrl, JsonConvert.DeserializeObject<Configuration>(Scorm.Configuration));
            var initResult = await _scormService.InitScorm(context, AttemptId);
            // Replacement happens only when this page had a context and initialisation produced a
            // result; otherwise the current page stays and is re-enabled.
            if (Context != null && initResult != null)
            {
                var newContext = _scormService.ReCreateContext(context, initResult);
                Device.BeginInvokeOnMainThread(async () =>
                {
                    // Marks this instance closed so it cannot pop itself after being replaced.
                    _isAlreadyClosed = true;
                    // The new page receives Scorm before IsCourseDownloaded because that setter
                    // reads Scorm to pick ContentPath; assigning InitResult sets its button
                    // visibility.
                    await _navigator.Push<PlayScormViewModel>((viewModel) =>
                    {
                        viewModel.Scorm = Scorm;
                        viewModel.AttemptId = AttemptId;
                        viewModel.Context = newContext;
                        viewModel.InitResult = initResult;
                        viewModel.IsCourseDownloaded = IsCourseDownloaded;
                    }, false);
                    _navigator.RemovePreviousPage();
                });
            }
        
            // Runs once the main-thread work is queued, not once the new page is shown.
            IsViewEnable = true;
        }

        private void SetNavigationVisible(NavigationOptions avaliableNavigation)
        {
            // ScormEnabled gates all four buttons. For example, Title|ScormEnabled|Next shows the
            // title, the Next button and the panel while Back, Pause and Exit stay hidden; Back
            // alone shows no buttons and no panel.
            var isDeliveryAttributesVisible = (avaliableNavigation & NavigationOptions.ScormEnabled)
                                             == NavigationOptions.ScormEnabled;
            IsContentVisible = false;
            IsTitleVisible = (avaliableNavigation & NavigationOptions.Title) == NavigationOptions.Title;
            IsBackButtonVisible = isDeliveryAttributesVisible && (avaliableNavigation & NavigationOptions.Back) == NavigationOptions.Back;
            IsPauseButtonVisible = isDeliveryAttributesVisible && (avaliableNavigation & NavigationOptions.Pause) == NavigationOptions.Pause;
            IsExitButtonVisible = isDeliveryAttributesVisible && (avaliableNavigation & NavigationOptions.Exit) == NavigationOptions.Exit;
            IsNextButtonVisible = isDeliveryAttributesVisible && (avaliableNavigation & NavigationOptions.Next) == NavigationOptions.Next;
            // IsContentVisible was just set false, so the panel shows only when the title or
            // ScormEnabled is on.
            IsPanelVisible = ((IsContentVisible) || (IsTitleVisible) || isDeliveryAttributesVisible);
        }

        public string ProcessCallback(string jsCallback)
        {
            // The service is told a button click is being watched only while a non-Exit click is
            // pending.
            var isWatchingButtonClick = ClickedButtonType != null && ClickedButtonType != NavigationRequestEnum.Exit;
            var processResult = _scormService.ProcessScorm(Context, jsCallback, AttemptId, isWatchingButtonClick);
            return ParseProcessResult(processResult);
        }

        private string ParseProcessResult(ProcessResult processResult)
        {
            // A null result yields an empty script and leaves Context untouched.
            if (processResult == null)
            {
                return "";
            }
            // Every result replaces the shared Context before any close or re-render, so later
            // calls see the updated state.
            Context = _scormService.ReCreateContext(Context, processResult);
            // While Exit is pending, NavigateScorm does the closing, so quit, shutdown and render
            // actions are ignored here; other action values do nothing either way.
            if (ClickedButtonType != NavigationRequestEnum.Exit)
            {
                switch (processResult.Action)
                {
                    case RenderAction.AppQuit:
                    case RenderAction.ScormShutdown:
                        CloseScormPlayer();
                        break;
                    case RenderAction.Render:
                        RenderAgain();
                        break;
                }
            }
            // Returned to the caller as the script reply, or stored as JsInject by NavigateScorm.
            return processResult.DataForCallBack;
        }
    }
}
