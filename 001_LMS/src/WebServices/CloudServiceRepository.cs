/*
 * Serves courses, SCORM packages, attempts, user data and license checks from a cloud learning
 * service through two access paths: Simple.OData.Client queries built from per-call
 * ODataClientSettings, and raw HttpClient requests whose JSON is read with Newtonsoft. Every
 * authenticated request first gets a bearer token through GetToken, which always calls the
 * authentication service on the main thread. Cloud models are turned into app models by the
 * injected mappers, and course images are then rewritten to service image URLs. LoginUser fills
 * account.UserLoginName, which the training plan methods pass to the mappers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using LMS.Constants;
using LMS.DAL.Entities;
using LMS.Helpers;
using LMS.Interfaces;
using LMS.Models.CloudServiceModels;
using LMS.Models.CloudServiceModels.Models;
using LMS.Models.Enums;
using Newtonsoft.Json;
using Simple.OData.Client;
using Xamarin.Forms;
using AppModels = LMS.Models.AppModels;

namespace LMS.WebServices
{
    public class CloudServiceRepository : IWebServiceRepository
    {
        private readonly IAuthenticationService _authenticationService;
        private readonly IMappers _mappers;
        private readonly ICustomHttpClient _customHttpClient;
        /// <summary>
        /// Tenant discovery endpoint; the escaped, lower-cased login is appended as the query
        /// value.
        /// </summary>
        private const string CloudDiscoveryServiceUrl = "https://api.cloud-lms.example/discovery/tenants?useridentity=";

        public CloudServiceRepository(IAuthenticationService authenticationService, IMappers mappers, ICustomHttpClient customHttpClient)
        {
            _authenticationService = authenticationService;
            _mappers = mappers;
            _customHttpClient = customHttpClient;
        }

        /// <summary>
        /// Runs before any token exists, so it uses a plain HttpClient with no Authorization
        /// header. A non-success status throws HttpRequestException, and each returned domain is
        /// tagged as a cloud service.
        /// </summary>
        public async Task<List<Tuple<WebServiceTypeEnum, string>>> GetBaseUrls(string login)
        {
            var client = new HttpClient();
            var result = await client.GetAsync(CloudDiscoveryServiceUrl + Uri.EscapeDataString(login.ToLower()));
            result.EnsureSuccessStatusCode();

            var cloudTenant = JsonConvert.DeserializeObject<List<CloudServiceUrl>>(await result.Content.ReadAsStringAsync());
            // If the body deserializes to null, the method returns null rather than an empty list.
            return cloudTenant?.Select(url => new Tuple<WebServiceTypeEnum, string>(WebServiceTypeEnum.CloudService, url.Domain)).ToList();
        }

        public async Task<AppModels.AllTrainingsResult> GetAllCourses(Account account)
        {
            var settings = await GetSettings(account);
            // Not awaited here, so the OData enrollment query runs while the training plan mapping
            // is fetched over raw HTTP.
            var enrollmentsTask = GetEnrollments(settings);

            var client = await GetHttpClient(account);
            string query = AppConstants.CloudOdataBaseUrl + "/TrainingPlans/IncludeDeleted()?$expand=Courses";
            var mappingResult = await client.GetAsync(query);
            mappingResult.EnsureSuccessStatusCode();

            var content = await mappingResult.Content.ReadAsStringAsync();
            var mappingList = JsonConvert.DeserializeObject<CloudTrainingPlanInfoResult>(content).value;

            // Awaiting only now is the point where a failed enrollment query surfaces.
            var enrollments = await enrollmentsTask;
            var courses = _mappers.MapToCourses(enrollments);

            foreach (var course in courses)
            {
                course.Image = GetCourseImage(course);
            }

            // ToDictionary throws ArgumentException if two plans share an id. Each value is a lazy
            // Select over the plan's courses, so it is evaluated only when enumerated.
            return new AppModels.AllTrainingsResult
            {
                AllCourses = courses,
                TrainingPlansMapping = mappingList.ToDictionary(t => t.Id.ToString(), t => t.Courses.Select(c => c.CourseId.ToString()))
            };
        }

        /// <summary>
        /// Calls the IncludeDeleted function on the Enrollments set and expands each course's
        /// SharepointWeb and CourseCatalog. The task is returned unawaited so callers choose when
        /// to wait.
        /// </summary>
        private Task<IEnumerable<CloudEnrollment>> GetEnrollments(ODataClientSettings settings)
        {
            return new ODataClient(settings)
                .For<CloudEnrollment>("Enrollments")
                .Function("IncludeDeleted")
                .Expand(e => new
                {
                    e.Course.SharepointWeb,
                    e.Course.CourseCatalog
                })
                .FindEntriesAsync();
        }

        /// <summary>
        /// An empty Image keeps DefaultImage; otherwise the stored value is replaced by the service
        /// image URL, e.g. WebServiceCourseId 42 gives CloudOdataBaseUrl + "/Courses(42)/Image".
        /// </summary>
        private string GetCourseImage(AppModels.Course course)
        {
            return string.IsNullOrEmpty(course.Image)
                ? course.DefaultImage
                : AppConstants.CloudOdataBaseUrl + "/Courses(" + course.WebServiceCourseId + ")/Image";
        }

        /// <summary>
        /// The OData client only builds the command text for the Download function; the base URL is
        /// prefixed and the file is streamed with an authorized HttpClient. A scormId that is not a
        /// GUID makes new Guid throw FormatException.
        /// </summary>
        public async Task<System.IO.Stream> GetScormArchive(Account account, string scormId)
        {
            var settings = await GetSettings(account);
            var client = new ODataClient(settings);

            var scormPath = await client.For<CloudScorm>("Scorms").Key(new Guid(scormId)).Function("Download").GetCommandTextAsync();
            scormPath = AppConstants.CloudOdataBaseUrl + "/" + scormPath;

            var httpClient = await GetHttpClient(account);
            return await httpClient.GetStreamAsync(scormPath);
        }

        /// <summary>
        /// Reads one enrollment through its UserScormStatuses function, expanding each status's
        /// Attempt so MapToScormStatus can map the last attempt.
        /// </summary>
        public async Task<List<AppModels.ScormStatus>> GetScormStatuses(Account account, string courseId, Guid enrollmentId)
        {
            var settings = await GetSettings(account);
            var enrollment =
                await
                    new ODataClient(settings).For<CloudEnrollment>("Enrollments")
                        .Key(enrollmentId)
                        .Function("UserScormStatuses")
                        .Expand(e => new
                        {
                            Attempt = e.ScormUserStatuses.Select(s => s.Attempt)
                        })
                        .FindEntryAsync();

            return enrollment.ScormUserStatuses.Select(MapToScormStatus).ToList();
        }


        /// <summary>
        /// On Windows the attempt is posted through the custom HTTP client with the raw token; on
        /// other platforms it is inserted through OData, with false meaning the created entry is
        /// not requested back.
        /// </summary>
        public async Task SendAttempt(Account account, DbAttempt newAttempt)
        {
            var attempt = _mappers.MapToCloudAttempt(newAttempt, account.Login);
            if (Device.OS == TargetPlatform.Windows)
            {
                var token = await GetToken(account);
                await _customHttpClient.PostRequest(AppConstants.CloudOdataBaseUrl + "/ScormAttempts", token, attempt);
            }
            else
            {
                await new ODataClient(await GetSettings(account))
                    .For<CloudScormAttempt>("ScormAttempts")
                    .Set(attempt)
                    .InsertEntryAsync(false);
            }
        }

        /// <summary>
        /// Login runs first because it returns the account whose Login and Domain every later token
        /// lookup uses. The profile then fills the display and login names, and the license check
        /// runs last, so an invalid license throws after the account has been filled.
        /// </summary>
        public async Task<Account> LoginUser(Account account)
        {
            account = await _authenticationService.Login(account);
            account.Photo = AppConstants.CloudOdataBaseUrl + "/Users('me')/Photo";
            var user = await GetUserProfile(account);
            account.UserName = user.Title;
            account.UserLoginName = user.LoginName;
            account.IsLicenseAcivated = await GetLicenseStatus(account);
            return account;
        }

        private async Task<CloudUser> GetUserProfile(Account account)
        {
            var settings = await GetSettings(account);
            return await new ODataClient(settings).For<CloudUser>("Users").Function("me").ExecuteAsSingleAsync();
        }

        /// <summary>
        /// Returns the license's OfflinePlayer flag, not its validity: an invalid license throws
        /// CloudNotValidLicenseException instead of returning false.
        /// </summary>
        public async Task<bool> GetLicenseStatus(Account account)
        {
            var client = await GetHttpClient(account);
            var responce = await client.GetAsync(string.Format("{0}/License/{1}", AppConstants.CloudBaseUrl, AppType.CourseCatalog));
            responce.EnsureSuccessStatusCode();
            var license = JsonConvert.DeserializeObject<CloudLicense>(await responce.Content.ReadAsStringAsync());
            if (!license.Valid)
            {
                throw new AppModels.CloudNotValidLicenseException();
            }
            return license.OfflinePlayer;
        }

        /// <summary>
        /// Keys each status by course id string; ToDictionary throws if two enrollments share a
        /// course id. Unlike GetEnrollments, this query does not call IncludeDeleted.
        /// </summary>
        private async Task<Dictionary<string, CourseStatusEnum?>> GetCourseStatuses(Account account)
        {
            var settings = await GetSettings(account);
            var enrollments = await new ODataClient(settings).For<CloudEnrollment>("Enrollments").FindEntriesAsync();
            return enrollments.ToDictionary(enrollment => enrollment.CourseId.ToString(),
                enrollment => _mappers.MapToCourseStatus(enrollment.CoursePassingStatus));
        }

        /// <summary>
        /// Builds a fresh client per call, with the current bearer token as its default
        /// Authorization header.
        /// </summary>
        public async Task<HttpClient> GetHttpClient(Account account)
        {
            var token = await GetToken(account);
            return new HttpClient
            {
                DefaultRequestHeaders = { Authorization = new AuthenticationHeaderValue("Bearer", token) }
            };
        }

        /// <summary>
        /// Expands scorms, quizzes, learning modules and apps in one request so the mapper gets the
        /// whole course content.
        /// </summary>
        public async Task<List<AppModels.Scorm>> GetScorms(Account account, string webServiceCourseId)
        {
            var settings = await GetSettings(account);
            var client = new ODataClient(settings);
            var course = await client.For<CloudCourse>("Courses")
                .Key(new Guid(webServiceCourseId))
                .Expand(c => new
                {
                    Scorms = c.Scorms,
                    Quizzes = c.Quizzes,
                    LearningModules = c.LearningModules,
                    Apps = c.Apps
                })
                .FindEntryAsync();

            return _mappers.MapToScorms(course);
        }

        /// <summary>
        /// courseId is used as the TrainingPlans key; account.UserLoginName, set by LoginUser, goes
        /// to the mapper.
        /// </summary>
        public async Task<List<AppModels.TrainingPlanCourse>> GetTrainingPlan(Account account, string courseId)
        {
            var settings = await GetSettings(account);
            var client = new ODataClient(settings);
            var trainingPlan = await client.For<CloudTrainingPlanInfo>("TrainingPlans")
                .Key(courseId)
                .Function("IncludeDeleted")
                .FindEntryAsync();

            return _mappers.MapToTrainingPlan(trainingPlan, account.UserLoginName);
        }

        public async Task<List<AppModels.TrainingPlanCourse>> GetExpandedTrainingPlan(Account account, string courseId)
        {
            var client = await GetHttpClient(account);

            // A raw query is used for the three-level nested expand: plan courses, each course,
            // then its SharepointWeb and Enrollments. courseId is inserted unquoted into $filter,
            // so it must already be in the literal form the Id comparison expects.
            string query = AppConstants.CloudOdataBaseUrl + "/TrainingPlans/IncludeDeleted()?$filter=Id eq " + courseId + "&$expand=Courses($expand=Course($expand=SharepointWeb,Enrollments))";
            var result = await client.GetAsync(query);
            result.EnsureSuccessStatusCode();

            var content = await result.Content.ReadAsStringAsync();
            var trainingPlanList = JsonConvert.DeserializeObject<CloudTrainingPlanInfoResult>(content).value;
            // Single throws when the filter matches no plan or more than one.
            var trainingPlan = trainingPlanList.Single();
            var courses = _mappers.MapToTrainingPlan(trainingPlan, account.UserLoginName);

            foreach (var course in courses)
            {
                course.Course.Image = GetCourseImage(course.Course);
            }
            return courses;
        }

        public async Task<string> GetScormContentUrl(Account account, string courseId, string scormId, int version)
        {
            var settings = await GetSettings(account);

            // Calls the ContentUrl function on the scorm, passing Version as its parameter, and
            // reads the single string result.
            var contentUrl =
                await
                    new ODataClient(settings).For<CloudScorm>("Scorms")
                        .Key(new Guid(scormId))
                        .Function("ContentUrl")
                        .Set(new
                        {
                            Version = version
                        })
                        .ExecuteAsScalarAsync<string>();
            return contentUrl;
        }

        /// <summary>
        /// Fetches all enrollments and filters them client-side by course id. Returns null when
        /// none match; otherwise it returns the first mapped course with its image URL set.
        /// </summary>
        public async Task<AppModels.Course> GetCourseById(Account account, Guid courseId)
        {
            var settings = await GetSettings(account);
            var enrollments = await GetEnrollments(settings);

            var course = _mappers.MapToCourses(enrollments.Where(e => e.CourseId == courseId)).FirstOrDefault();
            if (course != null)
            {
                course.Image = GetCourseImage(course);
            }
            return course;
        }

        public async Task<CourseStatusEnum?> GetCourseStatus(Account account, string webServiceCourseId, bool isTrainingPlan)
        {
            var statusDic = await GetCourseStatuses(account);
            // Every call fetches all enrollment statuses. Null is returned both for a course with
            // no enrollment and for an enrollment whose status maps to null.
            return !statusDic.ContainsKey(webServiceCourseId) ? null : statusDic[webServiceCourseId];
        }

        /// <summary>
        /// The token is fetched once, when the settings are built; BeforeRequest attaches that same
        /// token to every request made with these settings. UnqualifiedNameCall lets functions such
        /// as IncludeDeleted be called without a namespace, and requests time out after 50 seconds.
        /// </summary>
        private async Task<ODataClientSettings> GetSettings(Account account)
        {
            var token = await GetToken(account);
            return new ODataClientSettings(AppConstants.CloudOdataBaseUrl)
            {
                UnqualifiedNameCall = true,
                BeforeRequest = message =>
                {
                    message.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
                },
                RequestTimeout = TimeSpan.FromSeconds(50)
            };
        }

        /// <summary>
        /// The authentication service is always called on the main thread: directly if already
        /// there, otherwise through GetTokenInUIThread.
        /// </summary>
        private async Task<string> GetToken(Account account)
        {
            if (ThreadHelper.IsOnMainThread)
            {
                return await _authenticationService.GetToken(account.Login, account.Domain);
            }
            return await GetTokenInUIThread(account);
        }

        private Task<string> GetTokenInUIThread(Account account)
        {
            var tcs = new TaskCompletionSource<string>();
            // BeginInvokeOnMainThread returns nothing to await, so the TaskCompletionSource
            // carries the token or the exception back to the caller.
            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    var result = await _authenticationService.GetToken(account.Login, account.Domain);
                    tcs.SetResult(result);
                }
                catch (Exception e)
                {
                    tcs.SetException(e);
                }
            });
            return tcs.Task;
        }

        /// <summary>
        /// LastAttempt is mapped only when the status carries an attempt and is null otherwise; the
        /// scorm id becomes a string.
        /// </summary>
        private AppModels.ScormStatus MapToScormStatus(CloudScormUserStatus status)
        {
            return new AppModels.ScormStatus
            {
                AttemptCount = status.AttemptsCount,
                LastAttempt = status.Attempt != null ? _mappers.MapToDbAttempt(status.Attempt) : null,
                ScormId = status.ScormId.ToString()
            };
        }
    }
}
