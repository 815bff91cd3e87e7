/*
 * Talks to an on-prem LMS site service for one account and turns its answers into app models
 * through IMappers. Every read goes through GetResponse. GetHttpClient builds a new HttpClient
 * with Basic credentials from the login and password, and the request goes to BaseUrl plus "/"
 * plus the operation. A failing status throws WebRequestException, which GetCourseStatus and
 * GetCourseById turn into null only for 404. Get reads the body as JSON and GetXml as XML, while
 * attempts are posted through ICustomHttpClient.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Serialization;
using LMS.Constants;
using LMS.DAL.Entities;
using LMS.Interfaces;
using LMS.Models.Enums;
using LMS.Models.OnPremServiceModels;
using Newtonsoft.Json;
using Simple.OData.Client;
using AppModels = LMS.Models.AppModels;

namespace LMS.WebServices
{
    /// <summary>
    /// The on-prem LMS site service at the account's BaseUrl (the site address with the service
    /// route), signed in with the DOMAIN\user login and password; the sites of a domain come from
    /// the discovery service at the cloud service's base address.
    /// </summary>
    public class OnPremServiceRepository : IWebServiceRepository
    {
        private readonly IMappers _mappers;
        private readonly ICustomHttpClient _customHttpClient;
        /// <summary>
        /// The lowered, escaped login goes right after "domain=", so a login DOMAIN\User makes the
        /// query end in domain=domain%5Cuser.
        /// </summary>
        private const string DiscoveryServicePath = "/discovery/sites?domain=";

        public OnPremServiceRepository(IMappers mappers, ICustomHttpClient customHttpClient)
        {
            _mappers = mappers;
            _customHttpClient = customHttpClient;
        }

        public async Task<List<Tuple<WebServiceTypeEnum, string>>> GetBaseUrls(string login)
        {
            var client = new HttpClient();
            var result = await client.GetAsync(AppConstants.CloudBaseUrl + DiscoveryServicePath + Uri.EscapeDataString(login.ToLower()));
            result.EnsureSuccessStatusCode();

            var sites = JsonConvert.DeserializeObject<List<SiteUrl>>(await result.Content.ReadAsStringAsync());
            // A body of JSON null gives a null list, which is returned as null rather than empty.
            return sites?.Select(site => new Tuple<WebServiceTypeEnum, string>(site.Type, site.Url)).ToList();
        }

        public async Task<AppModels.AllTrainingsResult> GetAllCourses(Account account)
        {
            // The course-status request is started but not awaited, so it runs alongside the
            // curriculum request; its result is awaited only once the curricula are in.
            var courseStatusesTask = Get<List<OnPremCourseStatus>>(account, "GetCourseStatuses");
            var curriculumStatuses = await Get<List<OnPremCurriculumStatus>>(account, "GetCurriculumStatuses");
            var courses = _mappers.MapToCourses(await courseStatusesTask, account.BaseUrl);

            // Keys each curriculum id to its course ids, both as strings; a repeated curriculum id
            // makes ToDictionary throw ArgumentException.
            var mapping = curriculumStatuses.ToDictionary(c => c.Curriculum.Id.ToString(),
                c => c.Curriculum.Courses.Select(course => course.Id.ToString()));
            foreach (var course in courses)
            {
                // A course is marked when any curriculum lists its id: with curricula A = {c1, c2}
                // and B = {c3}, course c2 is marked and c4 is not.
                course.IsPartOfTrainingPlan = mapping.Values.Any(ids => ids.Contains(course.WebServiceCourseId));
            }

            // Curricula are mapped separately and appended after the courses, so AllCourses holds
            // both courses and training plans.
            return new AppModels.AllTrainingsResult
            {
                AllCourses = courses.Concat(_mappers.MapToCourses(curriculumStatuses)).ToList(),
                TrainingPlansMapping = mapping
            };
        }

        public async Task<Stream> GetScormArchive(Account account, string scormId)
        {
            var response = await GetResponse(account, "GetScormPackage?scormId=" + scormId);
            return await response.Content.ReadAsStreamAsync();
        }

        public async Task<List<AppModels.ScormStatus>> GetScormStatuses(Account account, string courseId, Guid enrollmentId)
        {
            var statuses = await Get<List<OnPremScormStatus>>(account, "GetScormStatuses?courseId=" + courseId);
            return statuses.Select(status => new AppModels.ScormStatus
            {
                ScormId = status.ScormId.ToString(),
                AttemptCount = status.AttemptCount,
                LastAttempt = status.FinalAttempt != null ? _mappers.MapToDbAttempt(status.FinalAttempt) : null
            }).ToList();
        }

        public async Task SendAttempt(Account account, DbAttempt newAttempt)
        {
            var attempt = _mappers.MapToOnPremAttempt(newAttempt, account.UserLoginName);
            // Posts to BaseUrl + "/SaveAttempt" with the login and password as Basic credentials;
            // the Android ICustomHttpClient throws on any failing status.
            await _customHttpClient.PostRequest(account.BaseUrl + "/SaveAttempt", account.Login, account.Password, attempt);
        }

        public async Task<Account> LoginUser(Account account)
        {
            var user = await GetXml<OnPremUserProfile>(account, "GetCurrentUserProfle");
            account.UserName = user.Name;
            account.UserLoginName = user.LoginName;
            // ImageUrl is resolved against BaseUrl: a path starting with / replaces BaseUrl's
            // whole path, a bare relative path replaces only its last segment (lms/svc with
            // img/u.png gives lms/img/u.png), and an absolute ImageUrl is kept.
            account.Photo = string.IsNullOrEmpty(user.ImageUrl) ? null : new Uri(new Uri(account.BaseUrl), user.ImageUrl).AbsoluteUri;
            // The license check is a second request after the profile; the passed account is
            // filled in and returned, not copied.
            account.IsLicenseAcivated = await GetLicenseStatus(account);
            return account;
        }

        public Task<HttpClient> GetHttpClient(Account account)
        {
            // Basic credentials are the Base64 of the UTF-8 text login:password; a new client is
            // made per call.
            var credentials = Convert.ToBase64String(Encoding.UTF8.GetBytes(account.Login + ":" + account.Password));
            var client = new HttpClient
            {
                DefaultRequestHeaders = { Authorization = new AuthenticationHeaderValue("Basic", credentials) }
            };

            return Task.FromResult(client);
        }

        public async Task<List<AppModels.Scorm>> GetScorms(Account account, string webServiceCourseId)
        {
            var scorms = await Get<List<OnPremScorm>>(account, "GetScorms?courseId=" + webServiceCourseId);
            return _mappers.MapToScorms(scorms);
        }

        public async Task<CourseStatusEnum?> GetCourseStatus(Account account, string courseId, bool isTrainingPlan)
        {
            try
            {
                // A training plan's status is derived from its course statuses, its courses and
                // its prerequisite statuses together.
                if (isTrainingPlan)
                {
                    var curriculumStatus = await GetCurriculumStatus(account, courseId);
                    return _mappers.MapToCourseStatus(curriculumStatus.CourseStatuses, curriculumStatus.Curriculum.Courses,
                        curriculumStatus.CurriculumPrerequisiteStatuses);
                }
                return _mappers.GetCourseStatus(await Get<OnPremCourseStatus>(account, "GetCourseStatus?courseId=" + courseId));
            }
            catch (WebRequestException e) when (e.Code == HttpStatusCode.NotFound)
            {
                // 404 means the course or plan is not on the site and gives null; any other
                // failure still throws.
                return null;
            }
        }

        public async Task<string> GetScormContentUrl(Account account, string webServiceCourseId, string scormId, int version)
        {
            var scorms = await GetScorms(account, webServiceCourseId);
            // Fetches the course's whole scorm list and returns the HandlerUrl of the first entry
            // with the same ScormId, or null when none matches.
            return scorms.FirstOrDefault(scorm => scorm.ScormId == scormId)?.HandlerUrl;
        }

        public async Task<bool> GetLicenseStatus(Account account)
        {
            var license = await GetXml<OnPremLicenseAcivated>(account, "IsLicenseAcivated");
            bool isActivated;
            // Only text that bool.TryParse reads as true, such as "true" or " True ", counts as
            // activated; "false", other text or null all give false.
            return bool.TryParse(license.Text, out isActivated) && isActivated;
        }

        public async Task<List<AppModels.TrainingPlanCourse>> GetTrainingPlan(Account account, string courseId)
        {
            return _mappers.MapToTrainingPlan(await GetCurriculumStatus(account, courseId), account.BaseUrl);
        }

        public async Task<List<AppModels.TrainingPlanCourse>> GetExpandedTrainingPlan(Account account, string courseId)
        {
            return _mappers.MapToTrainingPlan(await GetCurriculumStatus(account, courseId), account.BaseUrl);
        }

        public async Task<AppModels.Course> GetCourseById(Account account, Guid courseId)
        {
            try
            {
                var courseStatus = await Get<OnPremCourseStatus>(account, "GetCourseStatus?courseId=" + courseId);
                return _mappers.MapToCourse(courseStatus, account.BaseUrl);
            }
            catch (WebRequestException e) when (e.Code == HttpStatusCode.NotFound)
            {
                return null;
            }
        }

        private Task<OnPremCurriculumStatus> GetCurriculumStatus(Account account, string curriculumId)
        {
            return Get<OnPremCurriculumStatus>(account, "GetCurriculumStatus?curriculumId=" + curriculumId);
        }

        private async Task<T> Get<T>(Account account, string operation)
        {
            var response = await GetResponse(account, operation);
            return JsonConvert.DeserializeObject<T>(await response.Content.ReadAsStringAsync());
        }

        private async Task<T> GetXml<T>(Account account, string operation)
        {
            var response = await GetResponse(account, operation);
            using (var stream = await response.Content.ReadAsStreamAsync())
            {
                // XmlSerializer needs the body's root element to match T's XML mapping, or
                // Deserialize throws InvalidOperationException; the stream is disposed once read.
                return (T)new XmlSerializer(typeof(T)).Deserialize(stream);
            }
        }

        private async Task<HttpResponseMessage> GetResponse(Account account, string operation)
        {
            var client = await GetHttpClient(account);
            // Operations carry their own query string, appended here as is, so query values are
            // not escaped along the way.
            var response = await client.GetAsync(account.BaseUrl + "/" + operation);
            if (!response.IsSuccessStatusCode)
            {
                throw new WebRequestException(response.ReasonPhrase, response.StatusCode);
            }
            return response;
        }

        private class SiteUrl
        {
            public WebServiceTypeEnum Type { get; set; }
            public string Url { get; set; }
        }
    }
}
