/*
 * Connects the app's attempt records to a SCORM engine. It builds the engine context for a
 * package, runs initialization, JavaScript callbacks and navigation requests through the engine,
 * and writes each resulting state back to the attempt row. A context comes either from a locally
 * extracted package or from a manifest downloaded from the server; in both cases it is combined
 * with the package configuration and the attempt's saved state and results. The ReCreateContext
 * overloads build a new context from an engine result rather than changing the old one. Most
 * public methods catch every exception, report it through the insight service and return null, so
 * callers must check for null.
 */
using System;
using System.Threading.Tasks;
using Garbetro.SCORM.Engine;
using Garbetro.SCORM.Entities;
using Garbetro.SCORM.Standards.ActivityTree;
using LMS.Constants;
using LMS.DAL.Entities;
using LMS.Interfaces;
using System.Net.Http;
using Autofac.Features.Indexed;
using LMS.Models.Enums;
using Newtonsoft.Json;

namespace LMS.Services
{
    public class ScormService : IScormService
    {
        readonly IDbRepository _dbRepository;
        readonly IScormEngine _scormEngine;
        readonly IFileService _fileService;
        readonly IInsightService _insightService;
        readonly IIndex<WebServiceTypeEnum, IWebServiceRepository> _webServiceRepository;

        public ScormService(IDbRepository dbRepository,
            IScormEngine scormEngine,
            IFileService fileService,
            IInsightService insightService,
            IIndex<WebServiceTypeEnum, IWebServiceRepository> webServiceRepository)
        {
            _dbRepository = dbRepository;
            _scormEngine = scormEngine;
            _fileService = fileService;
            _insightService = insightService;
            _webServiceRepository = webServiceRepository;
        }

        /// <summary>
        /// Runs on a worker thread. It optionally extracts the archive, then reads the manifest
        /// from the extracted files, the configuration JSON stored for the package and the
        /// package's last attempt. An exception inside Task.Run surfaces at the await and ends in
        /// the catch.
        /// </summary>
        public async Task<IContext> CreateContext(string archivePath, int scormId, bool isNeedExtract = true)
        {
            try
            {
                return await Task.Run(() =>
                {
                    if (isNeedExtract)
                        _fileService.ExtractArchiveToTempFolder(archivePath, scormId);

                    var manifest = _fileService.GetManifest(scormId);
                    var configuration = _dbRepository.GetScormConfiguration(scormId);
                    var lastAttempt = _dbRepository.GetLastAttempt(scormId);

                    var scormConfiguration = JsonConvert.DeserializeObject<Configuration>(configuration);

                    return CreateContext(scormConfiguration, lastAttempt, manifest);
                });
            }
            catch (Exception e)
            {
                _insightService.Report(e);
                return null;
            }
        }

        /// <summary>
        /// Builds the same kind of context as the archive-based overload, but the manifest is
        /// fetched from the active account's server and the attempt is looked up by its id rather
        /// than taken as the package's last one.
        /// </summary>
        public async Task<IContext> CreateContext(int attemptId, string serviceArchivePath, Configuration configuration)
        {
            try
            {
                var account = _dbRepository.GetActiveAccount();
                var manifest = await DownloadManifest(serviceArchivePath, account.BaseUrl);
                var lastAttempt = _dbRepository.GetAttempt(attemptId);

                return CreateContext(configuration, lastAttempt, manifest);
            }
            catch (Exception e)
            {
                _insightService.Report(e);
                return null;
            }
        }

        async Task<string> DownloadManifest(string serviceArchivePath, string baseUrl = null)
        {
            HttpClient client = new HttpClient();

            if (baseUrl != null)
            {
                var uri = new Uri(baseUrl);
                serviceArchivePath = uri.GetLeftPart(UriPartial.Authority) + serviceArchivePath;
            }

            var uriPath = $"{serviceArchivePath}/{AppConstants.ManifestFileName}";
            var response = await client.GetAsync(uriPath);
            response.EnsureSuccessStatusCode();

            return await response.Content.ReadAsStringAsync();
        }

        /// <summary>
        /// Copies the saved results of the last attempt into a fresh AttemptResult, leaving every
        /// field null when there is no attempt.
        /// </summary>
        IContext CreateContext(Configuration configuration, DbAttempt lastAttempt, string manifest)
        {
            var account = _dbRepository.GetActiveAccount();

            var attemptResult = new AttemptResult
            {
                CompletionStatus = lastAttempt?.CompletionStatus,
                SuccessStatus = lastAttempt?.SuccessStatus,
                Scale = lastAttempt?.Scale,
                AlternateProgress = lastAttempt?.AlternateProgress,
                Progress = lastAttempt?.Progress,
                Points = lastAttempt?.Points
            };

            // Decides whether the attempt may be continued. With
            // AllowContinueIfCompletionStatusEqualsNo set, an unknown or false completion status
            // allows it; without that flag, only an unknown status does. So a false status allows
            // continuing only when the flag is set, and a true status never does.
            var allowContinue = configuration.AllowContinueIfCompletionStatusEqualsNo ?
                !attemptResult.CompletionStatus.HasValue || !attemptResult.CompletionStatus.Value : !attemptResult.CompletionStatus.HasValue;

            // The context gets the account id as a string, the login, the last attempt's saved
            // state (null when there is no attempt) and Normal mode.
            return new Context(manifest, configuration, $"{account.Id}", account.Login, lastAttempt?.State, Mode.Normal, allowContinue)
            {
                AttemptResult = attemptResult
            };
        }

        /// <summary>
        /// Without an init result the old context is kept; otherwise the new context carries the
        /// state the engine produced.
        /// </summary>
        public IContext ReCreateContext(IContext oldContext, InitResult initResult)
        {
            if (initResult != null)
            {
                return new Context(oldContext, initResult.NewState);
            }
            return oldContext;
        }

        /// <summary>
        /// Builds the next context from a callback or navigation result. An empty new state keeps
        /// the old one. The attempt result and continue flag change only when the result carries an
        /// attempt result, and the flag is then decided by the same rule as in the first context.
        /// </summary>
        public IContext ReCreateContext(IContext oldContext, ProcessResult processResult)
        {
            if (processResult != null)
            {
                var newState = oldContext.State;
                if (!string.IsNullOrEmpty(processResult.NewState))
                    newState = processResult.NewState;

                var attemptResult = oldContext.AttemptResult;
                var allowContinue = oldContext.AllowContinue;

                if (processResult.AttemptResult != null)
                {
                    attemptResult = processResult.AttemptResult;
                    allowContinue = oldContext.Configuration.AllowContinueIfCompletionStatusEqualsNo ?
                        !processResult.AttemptResult.CompletionStatus.HasValue || !processResult.AttemptResult.CompletionStatus.Value : !processResult.AttemptResult.CompletionStatus.HasValue;
                }

                return new Context(oldContext, newState, attemptResult, allowContinue);
            }
            return oldContext;
        }

        public async Task<InitResult> InitScorm(IContext context, int attemptId)
        {
            try
            {
                return await Task.Run(() =>
                {
                    var initResult = _scormEngine.Init(context);
                    // The engine's new state is saved to the attempt before the URL is adjusted.
                    // Then one leading slash is dropped from the navigation URL, so '/index.html'
                    // becomes 'index.html'.
                    UpdateAttempt(initResult.NewState, attemptId);

                    initResult.NavigationUrl = initResult.NavigationUrl.StartsWith("/")
                        ? initResult.NavigationUrl.Substring(1, initResult.NavigationUrl.Length - 1)
                        : initResult.NavigationUrl;
                    return initResult;
                });
            }
            catch (Exception e)
            {
                _insightService.Report(e);
                return null;
            }
        }

        /// <summary>
        /// Runs synchronously on the caller's thread. A non-null engine result has its state and
        /// attempt result saved before it is returned.
        /// </summary>
        public ProcessResult ProcessScorm(IContext context, string jsCallback, int attemptId, bool isNavigationCommandBeingProcessed)
        {
            try
            {
                var processResult = _scormEngine.ProcessJavaScriptCallBack(context, jsCallback, isNavigationCommandBeingProcessed);
                if (processResult != null)
                    UpdateAttempt(processResult.NewState, attemptId, processResult.AttemptResult);
                return processResult;
            }
            catch (Exception e)
            {
                _insightService.Report(e);
                return null;
            }
        }

        /// <summary>
        /// Saves a new attempt for the active account and takes its id from the value SaveAttempt
        /// returns. The package's attempt counter is raised only when isScormDownloaded is true.
        /// </summary>
        public async Task<DbAttempt> CreateAttempt(string scormId, string courseId, bool isScormDownloaded, Guid enrollmentId, int dbScormId = 0, int version = 0)
        {
            try
            {
                return await Task.Run(() =>
                {
                    var account = _dbRepository.GetActiveAccount();

                    var attempt = new DbAttempt
                    {
                        CreatedAt = DateTime.UtcNow,
                        ModifiedAt = DateTime.UtcNow,
                        AccountId = account.Id,
                        ScormId = dbScormId,
                        WebServiceScormId = scormId,
                        WebServiceCourseId = courseId,
                        WebServiceEnrollmentId = enrollmentId,
                        Version = version
                    };

                    attempt.Id = _dbRepository.SaveAttempt(attempt);

                    if (isScormDownloaded)
                        _dbRepository.IncrementAttemptsCount(dbScormId);

                    return attempt;
                });
            }
            catch (Exception e)
            {
                _insightService.Report(e);
                return null;
            }
        }

        /// <summary>
        /// Resolves the service ids from the stored package and its course, creates the attempt as
        /// a downloaded one, and records it as the package's last attempt.
        /// </summary>
        public async Task<DbAttempt> CreateAttempt(int scormId)
        {
            try
            {
                var scorm = _dbRepository.GetScormById(scormId);
                var course = _dbRepository.GetCourseById(scorm.CourseId);
                var attempt = await CreateAttempt(scorm.ScormId, course.WebServiceCourseId, true, course.WebServiceEnrollmentId, scormId, scorm.Version);
                _dbRepository.UpdateScormLastAttempt(scormId, attempt.Id);
                return attempt;
            }
            catch (Exception e)
            {
                _insightService.Report(e);
                return null;
            }
        }

        /// <summary>
        /// Reuses the package's last attempt, or creates and records a new one when none exists.
        /// </summary>
        public async Task<DbAttempt> ContinueAttempt(int scormId)
        {
            try
            {
                return await Task.Run(async () =>
                {
                    var lastAttempt = _dbRepository.GetLastAttempt(scormId);
                    if (lastAttempt == null)
                    {
                        return await CreateAttempt(scormId);
                    }
                    return lastAttempt;
                });
            }
            catch (Exception e)
            {
                _insightService.Report(e);
                return null;
            }
        }

        public async Task<DbAttempt> ContinueAttempt(IScormAttempt attempt)
        {
            try
            {
                return await Task.Run(() =>
                {
                    // Only DbAttempt instances are saved; any other IScormAttempt gives null.
                    var dbAttempt = attempt as DbAttempt;

                    if (dbAttempt == null)
                        return null;

                    _dbRepository.SaveAttempt(dbAttempt);
                    return dbAttempt;
                }
                );
            }
            catch (Exception e)
            {
                _insightService.Report(e);
                return null;
            }
        }

        public async Task<string> GetContentUrl(string webServiceCourseId, string scormId, int version)
        {
            try
            {
                var account = _dbRepository.GetActiveAccount();
                // The content URL comes from the repository that matches the active account's
                // service type.
                return await _webServiceRepository[account.WebServiceType].GetScormContentUrl(account, webServiceCourseId, scormId, version);
            }
            catch (Exception e)
            {
                _insightService.Report(e);
                return null;
            }
        }

        public ProcessResult NavigateScorm(IContext context, int attemptId, NavigationRequestEnum navigationRequest)
        {
            try
            {
                // The attempt id is passed to the engine as a string. A non-null result is saved
                // in the same way as a callback result.
                var processResult = _scormEngine.ProcessNavigationRequest(context, navigationRequest, attemptId.ToString());
                if (processResult != null)
                    UpdateAttempt(processResult.NewState, attemptId, processResult.AttemptResult);
                return processResult;
            }
            catch (Exception e)
            {
                _insightService.Report(e);
                return null;
            }
        }

        /// <summary>
        /// Every engine result is persisted through this one method; a null attemptResult is passed
        /// on as it is.
        /// </summary>
        void UpdateAttempt(string newState, int attemptId, AttemptResult attemptResult = null)
        {
            _dbRepository.UpdateAttempt(attemptId, newState, attemptResult);
        }
    }
}
