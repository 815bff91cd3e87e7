/*
 * Tests OnPremServiceRepository and SynchronizationService directly, with no device, against the
 * seeded test server. The server is started on port 0 and reached through its actual URL. Only the
 * discovery test needs the configured port, and it starts a second server there unless one already
 * answers on it. Repositories stands in for the Autofac index and returns the one repository for
 * any service type, so AccountService and SynchronizationService can be built without the
 * container. The sync test stores attempts in the device database and checks, against the server's
 * own scorm statuses, which attempts end up marked synced.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Autofac.Features.Indexed;
using LMS.Constants;
using LMS.DAL;
using LMS.DAL.Entities;
using LMS.Droid.Services;
using LMS.Interfaces;
using LMS.Models;
using LMS.Models.Enums;
using LMS.Resources;
using LMS.Services;
using LMS.WebServices;
using LmsServer;
using Microsoft.AspNetCore.Builder;
using Simple.OData.Client;
using Xunit;

namespace LMS.Tests
{
    /// <summary>
    /// The rules OnPremServiceRepository and SynchronizationService rest on, against the server
    /// replacement with its seed data on a free loopback port (discovery on the configured one).
    /// </summary>
    [Collection("App")]
    public class OnPremServiceTests : IAsyncLifetime
    {
        /// <summary>
        /// This route is appended to the site URL to form the account's service base URL.
        /// </summary>
        const string ServiceRoute = "/_vti_bin/Garbetro/Dashboard/Data.svc";
        /// <summary>
        /// These are the course with two scorms and the ids of those two scorms, used by the sync
        /// test and the status checks.
        /// </summary>
        const string CustomerService = "c1000000-0000-0000-0000-000000000003";
        const string Listening = "5c000000-0000-0000-0000-000000000031";
        const string Answering = "5c000000-0000-0000-0000-000000000032";

        readonly TestHome _home = new TestHome();
        readonly OnPremServiceRepository _repository = new OnPremServiceRepository(new Mappers(), new CustomHttpClient());
        WebApplication _server;
        Account _account;

        public async Task InitializeAsync()
        {
            // Port 0 lets the OS choose a free port. _server.Urls.First() then gives the address
            // that was actually bound.
            _server = ServerHost.Create(0);
            await _server.StartAsync();
            _account = new Account
            {
                Login = @"CONTOSO\jdoe",
                Password = "Passw0rd",
                BaseUrl = _server.Urls.First() + "/sites/contoso" + ServiceRoute,
                WebServiceType = WebServiceTypeEnum.OnPremService
            };
        }

        public async Task DisposeAsync()
        {
            await _server.DisposeAsync();
            _home.Dispose();
        }

        [Fact]
        public async Task SignInFillsTheAccountAndAWrongPasswordIsUnauthorized()
        {
            // LoginUser returns the account filled in with the display name, login name, photo URL
            // and licence flag.
            var account = await _repository.LoginUser(_account);
            Assert.Equal(("John Doe", @"CONTOSO\jdoe"), (account.UserName, account.UserLoginName));
            // The photo URL is built on the same host as the account's service URL.
            Assert.Equal(_server.Urls.First() + "/sites/contoso/photos/jdoe.png", account.Photo);
            Assert.False(account.IsLicenseAcivated);

            _account.Password = "wrong";
            // ThrowsAsync returns the exception, whose Code carries the HTTP status the server
            // answered with.
            var error = await Assert.ThrowsAsync<WebRequestException>(() => _repository.LoginUser(_account));
            Assert.Equal(HttpStatusCode.Unauthorized, error.Code);

            // A user name without its domain is the site's to refuse.
            var result = await new AccountService(null, null, new Repositories(_repository), null).LoginOnPremUser("jdoe", "Passw0rd", _account.BaseUrl);
            // A login without a domain is reported as the resource login error message, not as an
            // exception.
            Assert.Equal(AppResources.LoginErrorMessage, result.ErrorMessage);
        }

        [Fact]
        public async Task DiscoveryListsTheSitesOfAKnownDomainOnly()
        {
            // GetBaseUrls asks the host in AppConstants.CloudBaseUrl, so discovery needs a server
            // on that port.
            var discovery = ServerHost.Create(new Uri(AppConstants.CloudBaseUrl).Port);
            try
            {
                await discovery.StartAsync();
            }
            catch (IOException)
            {
                discovery = null; // the replacement already serves the configured port
            }
            try
            {
                // A known domain yields two entries, the on-prem site and then the cloud site. The
                // array equality also fixes their order.
                Assert.Equal(new[]
                {
                    Tuple.Create(WebServiceTypeEnum.OnPremService, AppConstants.CloudBaseUrl + "/sites/contoso" + ServiceRoute),
                    Tuple.Create(WebServiceTypeEnum.CloudService, "https://contoso.sharepoint.com")
                }, await _repository.GetBaseUrls("CONTOSO"));
                // An unknown domain gives an empty list.
                Assert.Empty(await _repository.GetBaseUrls("fabrikam"));
            }
            finally
            {
                // Only a server started by this test is disposed; one that already held the port
                // is left running.
                if (discovery != null)
                    await discovery.DisposeAsync();
            }
        }

        [Fact]
        public async Task CoursesAndTrainingPlansCarryTheirStates()
        {
            var all = await _repository.GetAllCourses(_account);
            // ToDictionary would throw on two courses with the same name, so the seeded names must
            // stay unique.
            var course = all.AllCourses.ToDictionary(c => c.Name);
            Assert.Equal(CourseStatusEnum.InProgress, course["Workplace Safety"].Status);
            Assert.Equal(CourseStatusEnum.Completed, course["Data Protection Essentials"].Status);
            Assert.Equal(CourseStatusEnum.NotStarted, course["Customer Service Skills"].Status);
            Assert.True(course["Leadership Workshop"].IsPending);
            Assert.True(course["Fire Safety 2023"].IsEnded);
            // A non-SCORM course carries a redirect URL to its page on the site.
            Assert.False(course["Company Intranet Guide"].IsScormCourse);
            Assert.EndsWith("/sites/contoso/courses/c1000000-0000-0000-0000-000000000006", course["Company Intranet Guide"].RedirectUrl);
            Assert.Equal(CourseStatusEnum.InProgress, course["New Hire Onboarding"].Status);
            Assert.True(course["Benefits Overview"].IsPartOfTrainingPlan);
            Assert.False(course["Workplace Safety"].IsPartOfTrainingPlan);
            // Single requires exactly one locked training plan. Only the start and end of its name
            // are checked.
            var locked = all.AllCourses.Single(c => c.IsTrainingPlan && c.Status == CourseStatusEnum.Locked);
            Assert.StartsWith("Manager Track (", locked.Name);
            Assert.EndsWith(": New Hire Onboarding)", locked.Name);

            // The plan's courses come back ordered: the first has no prerequisite and Order 0, the
            // second has a prerequisite and Order 1.
            var plan = await _repository.GetTrainingPlan(_account, course["New Hire Onboarding"].WebServiceCourseId);
            Assert.Equal(new[] { ("Company Orientation", false, 0), ("Benefits Overview", true, 1) },
                plan.Select(c => (c.Course.Name, c.HasPrerequisite, c.Order)));
            // An unknown course id gives null, not an exception.
            Assert.Null(await _repository.GetCourseById(_account, Guid.NewGuid()));
        }

        [Fact]
        public async Task SyncSendsAttemptsAndMarksThoseTheServerRefusesWithNotFoundOrLockedSynced()
        {
            var db = new DbRepository(new SQLiteAndroid(), new KeyVaultStorage());
            // The signed-in account is saved as the active one so that the sync service picks it
            // up. Its stored Id is used for every attempt below.
            var account = await _repository.LoginUser(_account);
            account.IsActive = true;
            db.SaveAccount(account);
            var active = db.GetActiveAccount();
            var accountId = active.Id;
            // Only the database, the repository index and the insight service are given; the other
            // dependencies are null.
            var sync = new SynchronizationService(db, null, new Repositories(_repository), new InsightService(db), null, null);
            // Each saved attempt is completed with progress 1. The id SaveAttempt returns is
            // written back so the attempt can be updated later.
            Func<string, string, DbAttempt> save = (courseId, scormId) =>
            {
                var attempt = new DbAttempt
                {
                    AccountId = accountId, WebServiceCourseId = courseId, WebServiceScormId = scormId, CompletionStatus = true,
                    Progress = 1, CreatedAt = DateTime.UtcNow, ModifiedAt = DateTime.UtcNow
                };
                attempt.Id = db.SaveAttempt(attempt);
                return attempt;
            };

            save("c1000000-0000-0000-0000-000000000005", "5c000000-0000-0000-0000-000000000051"); // ended course: 423
            save("c1000000-0000-0000-0000-000000000008", "5c000000-0000-0000-0000-000000000081"); // behind its prerequisite: 423
            save("c1000000-0000-0000-0000-000000000001", Guid.NewGuid().ToString());               // no such scorm: 404
            var listening = save(CustomerService, Listening);
            // All four attempts are sent. The three refused with 404 or 423 are marked synced just
            // like the accepted one, so nothing is left waiting.
            await sync.SendAttempts();
            Assert.Empty(db.GetNotSynchronizedAttempts());
            // Guid.Empty is passed as the last argument. The server then reports one completed
            // attempt for the first scorm.
            var status = (await _repository.GetScormStatuses(active, CustomerService, Guid.Empty)).Single(s => s.ScormId == Listening);
            Assert.Equal((1, true), (status.AttemptCount, status.LastAttempt.CompletionStatus));
            // The course stays in progress because its second scorm has no attempt yet.
            Assert.Equal(CourseStatusEnum.InProgress, await _repository.GetCourseStatus(active, CustomerService, false));

            // The same attempt sent again after a change stays one attempt; the course is completed once every scorm is.
            db.UpdateAttempt(listening.Id, "{}", null);
            save(CustomerService, Answering);
            await sync.SendAttempts();
            // Both scorms report one attempt each, so the resent attempt did not add a second one.
            Assert.Equal(new[] { 1, 1 }, (await _repository.GetScormStatuses(active, CustomerService, Guid.Empty)).Select(s => s.AttemptCount));
            Assert.Equal(CourseStatusEnum.Completed, await _repository.GetCourseStatus(active, CustomerService, false));

            // Any other refusal (here a changed password) keeps the attempt waiting.
            account.Password = "wrong";
            // Saving the account stores the wrong password, which the next sync sends.
            db.SaveAccount(account);
            save(CustomerService, Answering);
            await sync.SendAttempts();
            // Only the attempt saved after the password change stays unsynchronized.
            Assert.Single(db.GetNotSynchronizedAttempts());
        }

        /// <summary>
        /// Any service type maps to the same repository.
        /// </summary>
        class Repositories : IIndex<WebServiceTypeEnum, IWebServiceRepository>
        {
            readonly IWebServiceRepository _repository;

            public Repositories(IWebServiceRepository repository)
            {
                _repository = repository;
            }

            public IWebServiceRepository this[WebServiceTypeEnum key] => _repository;

            public bool TryGetValue(WebServiceTypeEnum key, out IWebServiceRepository value)
            {
                // TryGetValue succeeds for every key.
                value = _repository;
                return true;
            }
        }
    }
}
