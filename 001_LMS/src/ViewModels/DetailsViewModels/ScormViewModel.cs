/*
 * A single SCORM item in a course details list. It shows a progress bar and a status icon, and its
 * open command either continues or starts an attempt. The player context is built from the
 * downloaded package or from the web service handler URL, and then the play page opens.
 * IsRefreshing is set for the whole open sequence and makes the command's can-execute check return
 * false. Every failure ends in one alert.
 */
namespace LMS.ViewModels.DetailsViewModels
{
    using System;

    using LMS.DAL.Entities;
    using LMS.Interfaces;
    using LMS.Models.AppModels;
    using LMS.Models.Enums;
    using LMS.Resources;

    using Garbetro.SCORM.Entities;
    using Garbetro.SCORM.Engine;

    using Xamarin.Forms;

    public class ScormViewModel : BaseDetailsChildViewModel
    {
        private readonly string _webServiceCourseId;

        private readonly Guid _enrollmentId;

        private readonly IAccountService _accountService;

        private readonly IScormService _scormService;

        private readonly IDialogProvider _dialogProvider;

        private readonly INavigator _navigator;

        private Scorm _scorm;

        private bool _isCourseDownloaded;

        private Account _account;

        #region Constructors

        public ScormViewModel(
            Scorm scorm,
            bool isCourseDownloaded,
            string webServiceCourseId,
            Guid enrollmentId,
            IAccountService accountService,
            IScormService scormService,
            IDialogProvider dialogProvider,
            INavigator navigator)
        {
            this._webServiceCourseId = webServiceCourseId;
            this._enrollmentId = enrollmentId;
            this._accountService = accountService;
            this._scormService = scormService;
            this._dialogProvider = dialogProvider;
            this._navigator = navigator;
            this.Scorm = scorm;
            this.IsCourseDownloaded = isCourseDownloaded;
            // The account is read once here for the can-execute check, while PlayScorm reads the
            // current user again when it chooses the content URL.
            this._account = this._accountService.GetCurrentUser();

            // Progress is a percentage turned into a fraction for the frame width: a Progress of
            // 45 gives 0.45, so the rectangle is (0, 0, 0.45, 1). With no user status the width is
            // 0.
            double progress = scorm.ScormUserStatus != null ? ((double)scorm.ScormUserStatus.Progress / 100) : 0;
            this.ProgressFrame = new Rectangle(0, 0, progress, 1);
            this.SetStatusImage();
            this.Name = this.Scorm.Title;
            this.OpenCommand = new Command(this.PlayScorm, this.CanPlayScormExecute);
        }

        /// <summary>
        /// The item cannot be opened with no user status or while an open is in progress. A
        /// completed item opens only for CloudService accounts whose status allows a new attempt;
        /// for example Completed with CanStartAttempt true gives true on CloudService and false on
        /// any other service type.
        /// </summary>
        private bool CanPlayScormExecute()
        {
            if (this.Scorm.ScormUserStatus == null || this.IsRefreshing)
            {
                return false;
            }

            bool isCompleted = this.Scorm.ScormUserStatus.Status == CompletionStatus.Completed;

            if (this._account.WebServiceType == WebServiceTypeEnum.CloudService)
            {
                return !isCompleted || this.Scorm.ScormUserStatus.CanStartAttempt;
            }

            return !isCompleted;
        }

        #endregion

        public Scorm Scorm
        {
            get
            {
                return this._scorm;
            }

            set
            {
                this.SetProperty(ref this._scorm, value);
            }
        }

        public bool IsCourseDownloaded
        {
            get
            {
                return this._isCourseDownloaded;
            }

            set
            {
                this.SetProperty(ref this._isCourseDownloaded, value);
            }
        }

        /// <summary>
        /// Picks an attempt, builds a context, initialises SCORM and opens the player. Any failure
        /// along the way is collected into errorMessage and shown once at the end.
        /// </summary>
        private async void PlayScorm()
        {
            this.IsRefreshing = true;
            DbAttempt attempt = null;
            string errorMessage = null;

            // An Incomplete item resumes. A downloaded package is resumed by the local SCORM id,
            // otherwise by the LastAttempt recorded in the user status.
            if (this.Scorm.ScormUserStatus.Status == CompletionStatus.Incomplete)
            {
                if (this.IsCourseDownloaded)
                {
                    attempt = await this._scormService.ContinueAttempt(this._scorm.Id);
                }
                else
                {
                    attempt = await this._scormService.ContinueAttempt(this._scorm.ScormUserStatus.LastAttempt);
                }
            }
            else
            {
                // Every other status (Unknown, Failed, Completed) starts a new attempt, but only
                // when the status allows one.
                if (this.Scorm.ScormUserStatus.CanStartAttempt)
                {
                    if (this.IsCourseDownloaded)
                    {
                        attempt = await this._scormService.CreateAttempt(this._scorm.Id);
                    }
                    else
                    {
                        // Online attempts are created from the web service SCORM id, the course id
                        // and the enrollment id passed in at construction, together with the SCORM
                        // version.
                        attempt = await this._scormService.CreateAttempt(
                                      this._scorm.ScormId,
                                      this._webServiceCourseId,
                                      false,
                                      this._enrollmentId,
                                      0,
                                      this._scorm.Version);
                    }
                }
                else
                {
                    // Out-of-attempts takes precedence over a timeout that has not elapsed. If
                    // neither applies, errorMessage stays null here and the generic open error is
                    // used below.
                    if (this.Scorm.ScormUserStatus.IsOutOfAttempts)
                    {
                        errorMessage = AppResources.OutOfAttemptMessage;
                    }
                    else if (!this.Scorm.ScormUserStatus.IsTimeoutElapsed)
                    {
                        errorMessage = AppResources.TimeOutNotElapsedMessage;
                    }
                }
            }

            if (attempt != null)
            {
                // Online CloudService items fetch the content URL again for the attempt's version
                // before the context is built, because the context uses HandlerUrl.
                if (!this.IsCourseDownloaded && this._accountService.GetCurrentUser().WebServiceType == WebServiceTypeEnum.CloudService)
                {
                    this.Scorm.HandlerUrl = await this._scormService.GetContentUrl(this._webServiceCourseId, this.Scorm.ScormId, attempt.Version);
                }
                
                // A downloaded item gets a context from its local path and id. An online item uses
                // the attempt id, the handler URL and the configuration JSON stored on the Scorm,
                // deserialised into the engine's Configuration type.
                IContext context = this.IsCourseDownloaded
                                       ? await this._scormService.CreateContext(this._scorm.Path, this._scorm.Id, true)
                                       : await
                                         this._scormService.CreateContext(
                                             attempt.Id,
                                             this.Scorm.HandlerUrl,
                                             Newtonsoft.Json.JsonConvert.DeserializeObject<Garbetro.SCORM.Engine.Configuration>(this.Scorm.Configuration));
                var initResult = await this._scormService.InitScorm(context, attempt.Id);

                // Both the init result and the context must be non-null to navigate; otherwise the
                // generic open error is shown.
                if (initResult != null && context != null)
                {
                    await
                        this._navigator.Push<PlayScormViewModel>(
                            viewModel =>
                                {
                                    viewModel.Scorm = this.Scorm;
                                    viewModel.AttemptId = attempt.Id;
                                    // The page receives a context rebuilt from the original one
                                    // and the init result, not the original context itself.
                                    viewModel.Context = this._scormService.ReCreateContext(context, initResult);
                                    viewModel.InitResult = initResult;
                                    viewModel.IsCourseDownloaded = this.IsCourseDownloaded;
                                }, true);
                }
                else
                {
                    errorMessage = AppResources.OpenErrorMessage;
                }
            }
            else
            {
                errorMessage = errorMessage ?? AppResources.OpenErrorMessage;
            }

            if (errorMessage != null)
            {
                await
                    this._dialogProvider.DisplayAlert(
                        AppResources.ErrorMessage,
                        errorMessage,
                        AppResources.CancelText);
            }

            // Refreshing is cleared only after any alert has been dismissed, so the command stays
            // unavailable until then.
            this.IsRefreshing = false;
        }

        /// <summary>
        /// Maps the completion status to an icon. A null status shows the play icon, and a status
        /// value outside the listed cases leaves the current image unchanged.
        /// </summary>
        private void SetStatusImage()
        {
            if (this.Scorm.ScormUserStatus != null)
            {
                switch (this.Scorm.ScormUserStatus.Status)
                {
                    case CompletionStatus.Unknown:
                        this.StatusImage = "PlayWhite.png";
                        break;
                    case CompletionStatus.Incomplete:
                        this.StatusImage = "PauseWhite.png";
                        break;
                    case CompletionStatus.Failed:
                        // A failed item shows retry only if a new attempt can start; otherwise it
                        // shows cancel.
                        this.StatusImage = this.Scorm.ScormUserStatus.CanStartAttempt ? "RetryWhite.png" : "CancelWhite.png";
                        break;
                    case CompletionStatus.Completed:
                        this.StatusImage = "OkWhite.png";
                        break;
                    default:
                        break;
                }
            }
            else
            {
                this.StatusImage = "PlayWhite.png";
            }
        }
    }
}
