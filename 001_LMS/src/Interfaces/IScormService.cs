/*
 * Drives SCORM playback around an engine context. A context is created from an archive or an
 * attempt, initialized for an attempt, then fed JavaScript callbacks or navigation requests. Init
 * and process results are passed back through ReCreateContext to get the context for the next
 * step. The service also creates and continues attempts and fetches content URLs by course, SCORM
 * id and version.
 */
using LMS.DAL.Entities;
using Garbetro.SCORM.Engine;
using Garbetro.SCORM.Entities;
using Garbetro.SCORM.Standards.ActivityTree;
using System.Threading.Tasks;

namespace LMS.Interfaces
{
    public interface IScormService
    {
        Task<IContext> CreateContext(string archivePath, int scormId, bool isNeedExtract = true);
        Task<IContext> CreateContext(int attemptId, string serviceArchivePath, Configuration configuration);
        IContext ReCreateContext(IContext oldContext, InitResult initResult);
        IContext ReCreateContext(IContext oldContext, ProcessResult processResult);
        Task<InitResult> InitScorm(IContext context, int attemptId);
        Task<DbAttempt> CreateAttempt(int scormId);
        Task<DbAttempt> CreateAttempt(string scormId, string courseId, bool isScormDownloaded, System.Guid enrollmentId, int dbScormId = 0, int version = 0);
        ProcessResult ProcessScorm(IContext context, string jsCallback, int attemptId, bool isNavigationCommandBeingProcessed);
        ProcessResult NavigateScorm(IContext context, int attemptId, NavigationRequestEnum navigationRequest);
        Task<DbAttempt> ContinueAttempt(int dbScormId);
        Task<DbAttempt> ContinueAttempt(IScormAttempt attempt);
        Task<string> GetContentUrl(string webServiceCourseId, string scormId, int version);
    }
}
