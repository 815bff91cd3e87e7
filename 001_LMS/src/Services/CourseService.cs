/*
 * Lists, loads and downloads courses and training plans for the active account. Each operation
 * uses either a web service or the local database, depending on whether the network is reachable.
 * The web service is picked from an index keyed by the account's web service type. When online,
 * the synchronization service merges license state, attempts and local records before download
 * statuses are set. Download status comes from looking up the web-service course id in the local
 * database. Downloads save SCORM archives, persist records, then reload content through the same
 * Get…Content methods.
 */
using System;
using System.Threading.Tasks;
using LMS.DAL.Entities;
using LMS.Interfaces;
using System.Collections.Generic;
using LMS.Models.AppModels;
using LMS.Helpers;
using Autofac.Features.Indexed;
using System.IO;
using LMS.Models.Enums;
using System.Linq;

namespace LMS.Services
{
    public class CourseService : ICourseService
    {
        private readonly IFileService _fileService;
        private readonly IDbRepository _dbRepository;
        private readonly IInsightService _insightService;
        /// <summary>
        /// Keyed repository lookup; every remote call indexes it with the active account's
        /// WebServiceType.
        /// </summary>
        private readonly IIndex<WebServiceTypeEnum, IWebServiceRepository> _webServiceRepository;
        private readonly INetwork _network;
        private readonly ISynchronizationService _synchronizationService;

        public CourseService(IFileService fileService,
                             IDbRepository dbRepository,
                             INetwork network,
                             ISynchronizationService synchronizationService,
                             IIndex<WebServiceTypeEnum, IWebServiceRepository> webServiceRepository,
                             IInsightService insightService)
        {
            _fileService = fileService;
            _dbRepository = dbRepository;
            _insightService = insightService;
            _webServiceRepository = webServiceRepository;
            _network = network;
            _synchronizationService = synchronizationService;
        }

        /// <summary>
        /// When online, license status and pending attempts are sent before the course list is
        /// fetched. The fetched list is merged with the local database, then each course gets its
        /// download status. When offline, the list is built from the database only.
        /// </summary>
        public async Task<AllTrainingsResult> GetAllCourses()
        {
            try
            {
                AllTrainingsResult trainings;
                if (IsInternetEnable())
                {
                    await _synchronizationService.SynchronizeLicenseStatus();
                    await _synchronizationService.SendAttempts();
                    trainings = await GetWebServiceCourses();
                    // Select is deferred, so SetDownloadStatusForCourses and its database lookup
                    // run only when the caller enumerates AllCourses.
                    trainings.AllCourses = (await _synchronizationService.SynchronizeAllLocalDb(trainings.AllCourses.ToList()))
                        .Select(SetDownloadStatusForCourses);
                }
                else
                {
                    trainings = GetLocalCourses();
                }
                // The null-conditional leaves a null list as null. OrderBy is deferred like the
                // Select above.
                trainings.AllCourses = trainings.AllCourses?.OrderBy(course => course.Name);
                return trainings;
            }
            catch (CloudNotValidLicenseException) { throw; }
            catch (Exception e)
            {
                _insightService.Report(e);
                throw;
            }
        }

        public async Task<Course> GetCourseContent(Course course)
        {
            try
            {
                var account = _dbRepository.GetActiveAccount();
                // Attempts and status are synchronized first, so the Downloaded check below sees
                // the synchronized status.
                course = await _synchronizationService.SynchronizeCourseAttemptsAndStatus(course, account);
                var isCourseDownloaded = course.DownloadStatus == CourseDownloadStatusEnum.Downloaded;
                var isInternetEnable = IsInternetEnable();

                // Offline with no local copy, there is no SCORM source at all. The course is
                // returned with only its synchronized status.
                if (!isInternetEnable && !isCourseDownloaded)
                {
                    return course;
                }

                var scorms = await GetScorms(course, isInternetEnable, account);

                // A null or empty SCORM list marks the course NonScorm and skips synchronization.
                if (scorms.IsNullOrEmpty())
                {
                    course.DownloadStatus = CourseDownloadStatusEnum.NonScorm;
                    return course;
                }

                // If the SCORM set differs from the local copy, the local copy is removed and the
                // course treated as downloadable. This stops the synchronization below from
                // working against stale content.
                if (_synchronizationService.CheckScormsWereChanged(scorms, course.Id, isCourseDownloaded))
                {
                    await _synchronizationService.RemoveCourse(course.Id);
                    isCourseDownloaded = false;
                    course.DownloadStatus = CourseDownloadStatusEnum.CanDownload;
                }

                scorms = await _synchronizationService.SynchronizeScorms(scorms, account, course.WebServiceCourseId,
                                                                         course.WebServiceEnrollmentId, course.Id,
                                                                         isCourseDownloaded, isInternetEnable);
                course.Scorms = scorms;
                // The status is recomputed from the database after synchronization rather than
                // taken from the flags above.
                return SetDownloadStatusForCourses(course);
            }
            catch (Exception e)
            {
                _insightService.Report(e);
                // Failures are reported and turned into null, so callers must handle a null
                // course.
                return null;
            }
        }

        public async Task<TrainingPlan> GetTrainingPlanContent(TrainingPlan trainingPlan)
        {
            try
            {
                // Passing false skips per-course lookups here, because Courses is replaced at the
                // later assignment. The full pass runs after that.
                trainingPlan = SetDownloadStatusForTrainingPlan(trainingPlan, false);
                var account = _dbRepository.GetActiveAccount();
                
                trainingPlan = await _synchronizationService.SynchronizeCourseAttemptsAndStatus(trainingPlan, account);
                
                var isCourseDownloaded = trainingPlan.DownloadStatus == CourseDownloadStatusEnum.Downloaded;
                var isInternetEnable = IsInternetEnable();

                if (!isInternetEnable && !isCourseDownloaded)
                {
                    return trainingPlan;
                }

                var courses = await GetTrainingPlanCourses(trainingPlan.WebServiceCourseId, trainingPlan.Id,
                                                           isInternetEnable, account, false);
                
                // This mirrors the SCORM change check in GetCourseContent, but compares the plan's
                // course list instead.
                if (_synchronizationService.CheckCoursesWereChanged(courses, trainingPlan.Id, isCourseDownloaded))
                {
                    await _synchronizationService.RemoveCourse(trainingPlan.Id);
                    isCourseDownloaded = false;
                    trainingPlan.DownloadStatus = CourseDownloadStatusEnum.CanDownload;
                }

                trainingPlan.Courses = courses;
                trainingPlan = SetDownloadStatusForTrainingPlan(trainingPlan);
                // Runs after the status pass so the returned courses keep their
                // prerequisite-derived statuses.
                trainingPlan.Courses = SynchronizeCoursesStatuses(courses, isCourseDownloaded);
                return trainingPlan;
            }
            catch (Exception e)
            {
                _insightService.Report(e);
                return null;
            }
        }

        /// <summary>
        /// For a downloaded plan, writes each course's status to the database, including Locked
        /// values set by the prerequisite pass. A plan that is not downloaded is returned
        /// untouched.
        /// </summary>
        private List<TrainingPlanCourse> SynchronizeCoursesStatuses(List<TrainingPlanCourse> courses, bool isCourseDownloaded)
        {
            if (!isCourseDownloaded)
            {
                return courses;
            }

            foreach (var course in courses)
            {
                _dbRepository.UpdateCourseState(course.CourseId, course.Course.Status);
            }
            return courses;
        }

        public async Task<TrainingPlan> DownloadTrainingPlan(TrainingPlan trainingPlan)
        {
            try
            {
                // Task.Run moves the download work off the caller's thread. Exceptions from the
                // lambda surface at the await and are caught below.
                return await Task.Run(async () =>
                {
                    var account = _dbRepository.GetActiveAccount();
                    trainingPlan.AccountId = account.Id;

                    foreach (var course in trainingPlan.Courses)
                    {
                        course.Course.AccountId = account.Id;

                        // Passing true makes SCORMs always come from the web service, regardless
                        // of network status.
                        var scorms = await GetScorms(course.Course, true, account);
                        if (scorms != null)
                        {
                            foreach (var scorm in scorms)
                            {
                                // Each archive goes to its own fresh path. That path is stored on
                                // the scorm so it is persisted with the plan.
                                scorm.Path = await DownloadScorm(scorm.ScormId, account);
                            }
                        }
                        course.Course.Scorms = scorms;
                    }

                    // The local id returned by the save is assigned to the plan so the content
                    // reload below finds the stored plan.
                    trainingPlan.Id = _dbRepository.SaveTrainingPlan(new DbCourse(trainingPlan), trainingPlan.Courses);
                    trainingPlan.DownloadStatus = CourseDownloadStatusEnum.Downloaded;

                    // The nested call reports its own failures and returns null rather than
                    // throwing.
                    return await GetTrainingPlanContent(trainingPlan);
                });
            }
            catch (Exception e)
            {
                _insightService.Report(e);
                return null;
            }
        }

        public async Task<Course> DownloadCourse(Course course)
        {
            try
            {
                return await Task.Run(async () =>
                {
                    var account = _dbRepository.GetActiveAccount();
                    course.AccountId = account.Id;

                    // Like the plan download, this always fetches SCORMs from the web service.
                    var scorms = await GetScorms(course, true, account);
                    if (scorms != null)
                    {
                        foreach (var scorm in scorms)
                        {
                            scorm.Path = await DownloadScorm(scorm.ScormId, account);
                        }
                    }

                    // When scorms is null, null is passed as the SCORM collection. The returned
                    // local id replaces course.Id.
                    course.Id = _dbRepository.SaveCourse(new DbCourse(course), scorms?.Select(s => new DbScorm(s)));
                    course.DownloadStatus = CourseDownloadStatusEnum.Downloaded;

                    return await GetCourseContent(course);
                });
            }
            catch (Exception e)
            {
                _insightService.Report(e);
                return null;
            }
        }
        
        public async Task<Course> GetCourse(Guid courseId)
        {
            try
            {
                var account = _dbRepository.GetActiveAccount();
                // Always queries the web service; there is no network check and no local fallback.
                return await _webServiceRepository[account.WebServiceType].GetCourseById(account, courseId);
            }
            catch (Exception e)
            {
                _insightService.Report(e);
                return null;
            }
        }

        /// <summary>
        /// Public overload that requests the expanded plan when online. Each course's download
        /// status is then derived from the database.
        /// </summary>
        public async Task<IEnumerable<TrainingPlanCourse>> GetTrainingPlanCourses(string trainingPlanId,
                                                                                  int localTrainingPlanId)
        {
            try
            {
                var internetEnabled = IsInternetEnable();
                var account = _dbRepository.GetActiveAccount();
                var trainingPlanCourses = await GetTrainingPlanCourses(trainingPlanId, localTrainingPlanId,
                                                                       internetEnabled, account, true);
                foreach (var course in trainingPlanCourses)
                {
                    course.Course = SetDownloadStatusForCourses(course.Course);
                }
                return trainingPlanCourses;
            }
            catch (Exception e)
            {
                _insightService.Report(e);
                return null;
            }
        }

        private AllTrainingsResult GetLocalCourses()
        {
            // Deferred: each course's SCORM query runs only when the result is enumerated.
            var courses = _dbRepository.GetAllCourses().Select(course => new Course(course)
            {
                Scorms = _dbRepository.GetAllScorms(course.Id).Select(scorm => new Scorm(scorm)).ToList()
            });

            return new AllTrainingsResult
            {
                AllCourses = courses,
                TrainingPlansMapping = _dbRepository.GetTrainingPlansMapping()
            };
        }

        private async Task<AllTrainingsResult> GetWebServiceCourses()
        {
            var account = _dbRepository.GetActiveAccount();
            return await _webServiceRepository[account.WebServiceType].GetAllCourses(account);
        }

        /// <summary>
        /// Example: a course whose WebServiceCourseId exists locally takes the local Id and becomes
        /// Downloaded. If it is not stored and has three SCORMs it becomes CanDownload. If it is
        /// not stored and has no SCORMs it becomes NonScorm.
        /// </summary>
        private Course SetDownloadStatusForCourses(Course course)
        {
            var dbCourse = _dbRepository.GetCourseByWebServiceId(course.WebServiceCourseId);

            if (dbCourse != null)
            {
                course.Id = dbCourse.Id;
                course.DownloadStatus = CourseDownloadStatusEnum.Downloaded;
            }
            else
            {
                course.DownloadStatus = !course.Scorms.IsNullOrEmpty()
                    ? CourseDownloadStatusEnum.CanDownload
                    : CourseDownloadStatusEnum.NonScorm;
            }
            return course;
        }

        /// <summary>
        /// A plan missing from the database is CanDownload whatever its courses hold. Per-course
        /// statuses are only set for a stored plan.
        /// </summary>
        private TrainingPlan SetDownloadStatusForTrainingPlan(TrainingPlan trainingPlan,
                                                              bool setCoursesStatus = true)
        {
            var dbCourse = _dbRepository.GetCourseByWebServiceId(trainingPlan.WebServiceCourseId);

            if (dbCourse != null)
            {
                trainingPlan.Id = dbCourse.Id;
                trainingPlan.DownloadStatus = CourseDownloadStatusEnum.Downloaded;
                if (setCoursesStatus)
                {
                    foreach (var course in trainingPlan.Courses)
                    {
                        course.Course = SetDownloadStatusForCourses(course.Course);
                    }
                }
            }
            else
            {
                trainingPlan.DownloadStatus = CourseDownloadStatusEnum.CanDownload;
            }
            return trainingPlan;
        }

        private async Task<List<TrainingPlanCourse>> GetTrainingPlanCourses(string trainingPlanId, int localId,
                                                                            bool isInternetEnable, Account account,
                                                                            bool isExpanded)
        {
            // Online and expanded uses GetExpandedTrainingPlan. Online only uses GetTrainingPlan.
            // Offline reads the local plan by its local id and ignores trainingPlanId.
            var trainingPlanCourses = isInternetEnable
                ? isExpanded
                    ? await _webServiceRepository[account.WebServiceType]
                        .GetExpandedTrainingPlan(account, trainingPlanId)
                    : await _webServiceRepository[account.WebServiceType].GetTrainingPlan(account, trainingPlanId)
                : await GetLocalTrainingPlan(localId);

            // Sorting by Order makes the prerequisite check compare each course with its true
            // predecessor.
            trainingPlanCourses = trainingPlanCourses.OrderBy(c => c.Order).ToList();

            for(var index = 0; index < trainingPlanCourses.Count; index++)
            {
                var course = trainingPlanCourses[index];

                // A prerequisite course is locked when the previous course is not Completed; the
                // first course is never locked. Example: Completed, InProgress, then a
                // prerequisite course gives Locked. A Locked predecessor is not Completed either,
                // so locks cascade along a chain of prerequisite courses.
                if (course.HasPrerequisite && index != 0 && trainingPlanCourses[index - 1].Course.Status != CourseStatusEnum.Completed)
                {
                    course.Course.Status = CourseStatusEnum.Locked;
                }
            }
             
            return trainingPlanCourses;
        }
        /// <summary>
        /// Builds each plan course from local rows on a pool thread. Every course and its SCORM
        /// list is a separate database read.
        /// </summary>
        private async Task<List<TrainingPlanCourse>> GetLocalTrainingPlan(int trainingPlanId)
        {
            return await Task.Run(() =>
            {
                return _dbRepository.GetTrainingPlanCourses(trainingPlanId).Select(c => new TrainingPlanCourse(c)
                {
                    Course = new Course(_dbRepository.GetCourseById(c.CourseId))
                    {
                        Scorms = _dbRepository.GetAllScorms(c.CourseId).Select(scorm => new Scorm(scorm)).ToList()
                    }
                }).ToList();
            });
        }

        private async Task<List<Scorm>> GetScorms(Course course, bool isInternetEnable, Account account)
        {
            // Online, SCORMs are looked up by WebServiceCourseId. Offline, they are looked up by
            // the local course Id.
            return isInternetEnable
                ? await _webServiceRepository[account.WebServiceType].GetScorms(account, course.WebServiceCourseId)
                : _dbRepository.GetAllScorms(course.Id).Select(scorm => new Scorm(scorm)).ToList();
        }

        private async Task<string> DownloadScorm(string scormId, Account account)
        {
            // A new Guid per archive keeps file names from colliding under the account's path.
            var scormPath = $"{account.Path}/{Guid.NewGuid()}.zip";
            var stream = await _webServiceRepository[account.WebServiceType].GetScormArchive(account, scormId);
            _fileService.SaveScormPackage(stream, scormPath);
            return scormPath;
        }

        /// <summary>
        /// Any status other than NotReachable counts as online.
        /// </summary>
        private bool IsInternetEnable()
        {
            return _network.InternetConnectionStatus() != NetworkStatus.NotReachable;
        }
    }
}
