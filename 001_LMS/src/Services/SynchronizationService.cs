/*
 * Reconciles the local database with the remote web service for the active account. It pushes
 * SCORM attempts that have not been synchronized, pulls course statuses and per-SCORM last
 * attempts, updates the license flag, and deletes local course content that the server no longer
 * lists or that is completed. Each remote call picks its repository from the index by the
 * account's WebServiceType. When merging, local attempts that have not been sent take precedence
 * over server attempts. Once the queue of unsent attempts is empty, a MessagingCenter message
 * signals that sync is complete.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Autofac.Features.Indexed;
using Garbetro.SCORM.Engine;
using Garbetro.SCORM.Entities;
using LMS.Constants;
using LMS.DAL.Entities;
using LMS.Helpers;
using LMS.Interfaces;
using LMS.Models.AppModels;
using LMS.Models.Enums;
using LMS.Models.Exceptions;
using Newtonsoft.Json;
using Simple.OData.Client;
using Xamarin.Forms;
using CourseStatusEnum = LMS.Models.Enums.CourseStatusEnum;
using ScormStatus = LMS.Models.AppModels.ScormStatus;
using WebServiceTypeEnum = LMS.Models.Enums.WebServiceTypeEnum;

namespace LMS.Services
{
    public class SynchronizationService : ISynchronizationService
    {
        #region Fields

        private readonly IDbRepository _dbRepository;
        private readonly IInsightService _insightService;
        private readonly INetwork _network;
        private readonly IFileService _fileService;
        /// <summary>
        /// Keyed lookup of web-service repositories; every remote call indexes it with the
        /// account's WebServiceType.
        /// </summary>
        private readonly IIndex<WebServiceTypeEnum, IWebServiceRepository> _webServiceRepository;
        private readonly IAccountService _accountService;
        /// <summary>
        /// HTTP 423 (Locked). SendAttempts treats it, like 404, as final and marks the attempt
        /// synchronized so it is not resent.
        /// </summary>
        private const int LockedStatusCode = 423;

        #endregion Fields

        #region Constructor

        public SynchronizationService(
            IDbRepository dbRepository,
            IAccountService accountService,
	        IIndex<WebServiceTypeEnum, IWebServiceRepository> webServiceRepository,
            IInsightService insightService,
            INetwork network,
            IFileService fileService)
        {
            _dbRepository = dbRepository;
            _insightService = insightService;
            _network = network;
            _fileService = fileService;
            _webServiceRepository = webServiceRepository;
            _accountService = accountService;
        }

        #endregion Constructor

        #region Public methods

        /// <summary>
        /// Returns the same server list it was given, with matching entries updated to carry their
        /// local Id and AccountId. When nothing is downloaded, the list comes back unchanged.
        /// </summary>
        public async Task<List<Course>> SynchronizeAllLocalDb(List<Course> trainingsAllCourses)
        {
            var account = _dbRepository.GetActiveAccount();
            var listDownloadedCourses = _dbRepository.GetAllCourses();

            if (!listDownloadedCourses.IsNullOrEmpty())
            {
                await SynchronizeDownloadedCourses(account, trainingsAllCourses, listDownloadedCourses);
            }

            return trainingsAllCourses;
        }

        /// <summary>
        /// Only CloudService accounts are checked, and the database is written only when the
        /// server's flag differs from the stored one.
        /// </summary>
        public async Task SynchronizeLicenseStatus()
        {
            var activeAccount = _accountService.GetCurrentUser();

            if (activeAccount.WebServiceType == WebServiceTypeEnum.CloudService)
            {
                var isLicensed = await _webServiceRepository[activeAccount.WebServiceType].GetLicenseStatus(activeAccount);
                if (isLicensed != activeAccount.IsLicenseAcivated)
                {
                    _dbRepository.UpdateLicense(isLicensed);
                }
            }
        }

        /// <summary>
        /// True when no attempts are waiting, including when the repository returns null. The query
        /// runs on a thread-pool thread.
        /// </summary>
        public async Task<bool> GetSyncStatus()
        {
            return await Task.Run(() =>
            {
                var notSynchronizedAttempts = _dbRepository.GetNotSynchronizedAttempts();
                return notSynchronizedAttempts == null || notSynchronizedAttempts.Count == 0;
            });
        } 

        #region COURSES

        /// <summary>
        /// Offline, the course is returned untouched. Online, this course's pending attempts are
        /// sent before its status is fetched. If the new status is Completed and the course is
        /// downloaded and not part of a training plan, its local content is deleted and it becomes
        /// downloadable again. A null server status keeps the old one.
        /// </summary>
        public async Task<T> SynchronizeCourseAttemptsAndStatus<T>(T course, Account account)
            where T : DbCourse, IDownloadableEntity
        {
            var isInternetEnable = IsInternetEnable();
            var isCourseDownloaded = course.DownloadStatus == CourseDownloadStatusEnum.Downloaded;

            if (isInternetEnable)
            {
                await SendAttempts(course.WebServiceCourseId);
                var newStatus = await UpdateCourseStatus(account, course.Id, isCourseDownloaded, course.WebServiceCourseId, course.IsTrainingPlan);

                if (newStatus == CourseStatusEnum.Completed && isCourseDownloaded && !course.IsPartOfTrainingPlan)
                {
                    await RemoveCourse(course.Id);
                    course.DownloadStatus = CourseDownloadStatusEnum.CanDownload;
                }

                course.Status = newStatus ?? course.Status;
            }

            return course;
        }

        private void SynchronizeScormConfiguration(Scorm scorm)
        {
            _dbRepository.UpdateScormConfiguration(scorm.Id, scorm.Configuration);
        }

        /// <summary>
        /// Compares sorted id lists, so order is ignored but counts matter. For example, server [b,
        /// a] against local [a, b] gives false, while [a, b] against [a] gives true. A plan that is
        /// not downloaded always gives false.
        /// </summary>
        public bool CheckCoursesWereChanged(List<TrainingPlanCourse> courses, int trainingPlanId, bool isCourseDownloaded)
        {
            if (!isCourseDownloaded)
            {
                return false;
            }

            var trainingPlanCourseIds = _dbRepository.GetTrainingPlanCourses(trainingPlanId)
                .Select(course => course.CourseId)
                .ToList();
            var oldIds = _dbRepository.GetCourseWebServiceIds(trainingPlanCourseIds);
            var newIds = courses.Select(course => course.Course.WebServiceCourseId).ToList();

            oldIds.Sort();
            newIds.Sort();

            return !newIds.SequenceEqual(oldIds);
        }

        /// <summary>
        /// Uses the same sorted comparison as CheckCoursesWereChanged, applied to the SCORM ids of
        /// one downloaded course.
        /// </summary>
        public bool CheckScormsWereChanged(List<Scorm> scorms, int courseId, bool isCourseDownloaded)
        {
            if (!isCourseDownloaded)
            {
                return false;
            }

            var dbScorms = _dbRepository.GetAllScorms(courseId).Select(scorm => scorm.ScormId).ToList();
            var webScorms = scorms.Select(scorm => scorm.ScormId).ToList();

            dbScorms.Sort();
            webScorms.Sort();

            return !webScorms.SequenceEqual(dbScorms);
        }

        /// <summary>
        /// For downloaded courses, SCORMs take their local Id and Path, their configuration is
        /// stored, and their user status comes from the stored attempt count and last attempt.
        /// Otherwise the status comes from the server, or is zero attempts with no last attempt
        /// when offline or unmatched.
        /// </summary>
        public async Task<List<Scorm>> SynchronizeScorms(
            List<Scorm> scorms,
            Account account,
            string webServiceCourseId,
            Guid enrollmentId,
            int courseId,
            bool isCourseDownloaded,
            bool isInternetEnable)
        {
            if (isCourseDownloaded)
            {
                // Local Ids must be set first, because UpdateCourseLastAttempts and GetScormById
                // look SCORMs up by Id.
                scorms = SetScormsDbId(courseId, scorms);
            }
            // Each Scorm must be a DbScorm for this cast to succeed.
            var scormsList = scorms.Cast<DbScorm>().ToList();

            // Offline, scormStatuses stays null, so every status lookup below yields null.
            var scormStatuses = isInternetEnable
                ? await UpdateCourseLastAttempts(
                    account,
                    webServiceCourseId,
                    enrollmentId,
                    scormsList,
                    isCourseDownloaded)
                : null;

            foreach (var scorm in scorms)
            {
                var status = scormStatuses?.FirstOrDefault(st => st.ScormId == scorm.ScormId);

                if (isCourseDownloaded)
                {
                    var dbscorm = _dbRepository.GetScormById(scorm.Id);
                    scorm.Path = dbscorm.Path;

                    SynchronizeScormConfiguration(scorm);

                    // Reads back the stored last attempt, which UpdateCourseLastAttempts above
                    // refreshes when online.
                    var attempt = _dbRepository.GetLastAttempt(dbscorm.Id);
                    scorm.ScormUserStatus =
                        new ScormUserStatus(JsonConvert.DeserializeObject<Configuration>(scorm.Configuration),
                            dbscorm.AttemptCount, attempt);
                }
                else
                {
                    scorm.ScormUserStatus =
                        new ScormUserStatus(JsonConvert.DeserializeObject<Configuration>(scorm.Configuration),
                            status?.AttemptCount ?? 0, status?.LastAttempt);
                }
            }

            return scorms;
        }

        /// <summary>
        /// A course inside a training plan is redirected to its whole plan unless this is a
        /// recursive call. A plan removes each member course and then its own row. A plain course
        /// deletes each SCORM package from disk before its row.
        /// </summary>
        public async Task RemoveCourse(int courseId, bool isRecursiveCall = false)
        {
           await Task.Run(async () =>
           {
                var course = _dbRepository.GetCourseById(courseId);
                
                // The flag stops a member course from redirecting back to the plan while the plan
                // is being removed, which would otherwise recurse without end.
                if (course.IsPartOfTrainingPlan && !isRecursiveCall)
                {
                    var trainingPlanCourse = _dbRepository.GetTrainingPlanCourseByCourseId(courseId);
                    if (trainingPlanCourse != null)
                    {
                        // If no plan link is found, the course itself is removed.
                        course = _dbRepository.GetCourseById(trainingPlanCourse.TrainingPlanId);
                    }
                }
                if (course.IsTrainingPlan)
                {
                    var courses = _dbRepository.GetTrainingPlanCourses(course.Id);
                    foreach (var trainingPlanCourse in courses)
                    {
                        await RemoveCourse(trainingPlanCourse.CourseId, true);
                    }
                }
                else
                {
                    var scorms = _dbRepository.GetAllScorms(course.Id);
                    if (!scorms.IsNullOrEmpty())
                    {
                        foreach (var scorm in scorms)
                        {
                            _fileService.RemoveScormPackage(scorm.Path);
                        }
                    }
                }
                _dbRepository.RemoveCourse(course.Id);
            });
        }

        /// <summary>
        /// Matches on ScormId; First throws if a server SCORM has no local row.
        /// </summary>
        private List<Scorm> SetScormsDbId(int courseId, List<Scorm> scorms)
        {
            var dbScorms = _dbRepository.GetAllScorms(courseId);

            foreach (var scorm in scorms)
            {
                var dbScorm = dbScorms.First(s => s.ScormId == scorm.ScormId);
                scorm.Id = dbScorm.Id;
            }

            return scorms;
        }

        /// <summary>
        /// Returns null without touching the database when the server gives no status. Otherwise
        /// the status is stored only for downloaded courses.
        /// </summary>
        private async Task<CourseStatusEnum?> UpdateCourseStatus(
            Account account,
            int dbCourseId,
            bool isCourseDownloaded,
            string webServiceCourseId,
            bool isTrainingPlan)
        {
            var newCourseStatus = await _webServiceRepository[account.WebServiceType]
                .GetCourseStatus(account, webServiceCourseId, isTrainingPlan);

            if (newCourseStatus == null)
            {
                return null;
            }

            if (isCourseDownloaded)
            {
                _dbRepository.UpdateCourseState(dbCourseId, newCourseStatus.Value);
            }

            return newCourseStatus;
        }

        /// <summary>
        /// Each downloaded course found in the server list is overwritten with server data, keeping
        /// its local Id and AccountId, and its SCORM last attempts are refreshed. A course missing
        /// from the server list is deleted unless it belongs to a training plan.
        /// </summary>
        private async Task SynchronizeDownloadedCourses(
            Account account,
            List<Course> allCourses,
            List<DbCourse> downloadedCourses)
        {
            foreach (var course in downloadedCourses)
            {
                var webServiceCourse = allCourses
                    .FirstOrDefault(c => c.WebServiceCourseId == course.WebServiceCourseId);

                if (webServiceCourse != null)
                {
                    webServiceCourse.Id = course.Id;
                    webServiceCourse.AccountId = course.AccountId;
                    _dbRepository.UpdateCourse(new DbCourse(webServiceCourse));
                    await UpdateCourseLastAttempts(account, course.WebServiceCourseId, course.WebServiceEnrollmentId,
                        _dbRepository.GetAllScorms(course.Id));
                }
                else if (!course.IsPartOfTrainingPlan)
                {
                    await RemoveCourse(course.Id);
                }
            }
        }

        #endregion COURSES

        #region ATTEMPTS

        /// <summary>
        /// One call fetches every SCORM status for the enrollment, and each SCORM is then merged
        /// separately; SCORMs whose merge yields null are left out. isDownloaded defaults to true,
        /// so callers that omit it write to the database.
        /// </summary>
        private async Task<List<ScormStatus>> UpdateCourseLastAttempts(
            Account account,
            string webServiceCourseId,
            Guid enrollmentId,
            List<DbScorm> scorms,
            bool isDownloaded = true)
        {
            var result = new List<ScormStatus>();
            var scormStatuses = await _webServiceRepository[account.WebServiceType]
                .GetScormStatuses(account, webServiceCourseId, enrollmentId);

            foreach (var scorm in scorms)
            {
                var scormStatus = scormStatuses?.FirstOrDefault(status => status.ScormId == scorm.ScormId);
                var updatedScorm = UpdateScormLastAttempt(scorm.ScormId, webServiceCourseId, scorm.Id, enrollmentId, scormStatus, account.Id, isDownloaded);
                if (updatedScorm != null)
                {
                    result.Add(updatedScorm);
                }
            }

            return result;
        }

        /// <summary>
        /// A local attempt that has not been sent wins and is returned without any writes.
        /// Otherwise the server's last attempt is tagged with local and web-service ids and, for
        /// downloaded courses, saved. The SCORM row then receives that attempt's id (or null) and
        /// the server attempt count (0 when absent). Returns the server status, possibly null.
        /// </summary>
        private ScormStatus UpdateScormLastAttempt(
            string webServiceScormId,
            string webServiceCourseId,
            int scormId,
            Guid enrollmentId,
            ScormStatus scormStatus,
            int accountId,
            bool isDownloaded)
        {
            int? attemptId = null;
            var localAttempt = _dbRepository.GetLastAttempt(webServiceScormId);

            if (localAttempt != null && !localAttempt.IsSyncronized)
            {
                return new ScormStatus
                {
                    LastAttempt = localAttempt,
                    ScormId = webServiceScormId
                };
            }

            if (scormStatus?.LastAttempt != null)
            {
                scormStatus.LastAttempt.ScormId = scormId;
                scormStatus.LastAttempt.AccountId = accountId;
                scormStatus.LastAttempt.WebServiceScormId = webServiceScormId;
                scormStatus.LastAttempt.WebServiceCourseId = webServiceCourseId;
                scormStatus.LastAttempt.WebServiceEnrollmentId = enrollmentId;
                // Marked synchronized so SendAttempts does not push an attempt that came from the
                // server back to it.
                scormStatus.LastAttempt.IsSyncronized = true;

                if (isDownloaded)
                {
                    attemptId = _dbRepository.SaveAttempt(scormStatus.LastAttempt);
                }
            }

            if (isDownloaded)
            {
                _dbRepository.UpdateScormLastAttempt(scormId, attemptId, scormStatus?.AttemptCount ?? 0);
            }

            return scormStatus;
        }

        /// <summary>
        /// Sends all unsynchronized attempts, or only those for courseId when it is given. An
        /// attempt is marked synchronized on success, or on a 423 or 404 from either exception
        /// type. Any other failure is reported, leaves the attempt queued, and does not stop the
        /// loop.
        /// </summary>
        public async Task SendAttempts(string courseId = null)
        {
            var account = _dbRepository.GetActiveAccount();
            var unsyncedAttempts = _dbRepository.GetNotSynchronizedAttempts();
            var notSynchronizedAttempts = courseId != null
                ? unsyncedAttempts.Where(a => a.WebServiceCourseId == courseId).ToList()
                : unsyncedAttempts;

            foreach (var attempt in notSynchronizedAttempts)
            {
                try
                {
                    await _webServiceRepository[account.WebServiceType].SendAttempt(account, attempt);
                    SetSynchronizeAttempt(attempt.Id);
                }
                catch (WindowsRequestException ex)
                {
                    if (ex.Code == LockedStatusCode || ex.Code == (int) HttpStatusCode.NotFound)
                    {
                        SetSynchronizeAttempt(attempt.Id);
                    }
                    _insightService.Report(ex);
                }
                catch (WebRequestException ex)
                {
                    if ((int) ex.Code == LockedStatusCode || ex.Code == HttpStatusCode.NotFound)
                    {
                        SetSynchronizeAttempt(attempt.Id);
                    }
                    _insightService.Report(ex);
                }
                catch (Exception ex)
                {
                    _insightService.Report(ex);
                }
            }

            // After a one-second wait the queue is read again, and the completion message with
            // true is sent only if it is empty.
            await Task.Delay(1000);
            if (_dbRepository.GetNotSynchronizedAttempts().Count == 0)
            {
                MessagingCenter.Send(this, AppConstants.SyncStatusArgs, true);
            }
        }

        private void SetSynchronizeAttempt(int attemptId)
        {
            _dbRepository.SetSynchronizeAttempt(attemptId);
        }

        #endregion ATTEMPTS

        /// <summary>
        /// Any status other than NotReachable counts as online.
        /// </summary>
        private bool IsInternetEnable()
        {
            return _network.InternetConnectionStatus() != NetworkStatus.NotReachable;
        }

        #endregion Public Methods
    }
}
