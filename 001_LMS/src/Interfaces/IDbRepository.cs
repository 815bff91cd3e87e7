/*
 * Local store for accounts, courses, training plans, SCORM packages and their attempts, plus app
 * settings such as language, license and version. Most lookups take local integer ids, while a few
 * take the string id from the web service.
 */
using System.Collections.Generic;
using LMS.DAL.Entities;
using LMS.Models.Enums;
using Garbetro.SCORM.Engine;

namespace LMS.Interfaces
{
    public interface IDbRepository
    {
        Account GetActiveAccount();

        void SaveAccount(Account account);

        void Logout();

		DbCourse GetCourseByWebServiceId(string id);

	    List<DbCourse> GetAllCourses();

        List<DbScorm> GetAllScorms(int courseId);

        int SaveCourse(DbCourse dbCourse, IEnumerable<DbScorm> scorms);

        int SaveAttempt(DbAttempt lastAttempt);

        void UpdateScormLastAttempt(int scormId, int? attemptId, int? attemptsCount = null);

        string GetScormConfiguration(int scormId);

        string GetLastAttemptState(int scormId);

        void UpdateAttempt(int attemptId, string newState, AttemptResult result);

        void UpdateCourse(DbCourse dbCourse);

        List<DbAttempt> GetNotSynchronizedAttempts();

        void SetSynchronizeAttempt(int id);

        /// <summary>
        /// Overloaded: the int form takes a local SCORM id, and the string form takes a web service
        /// SCORM id.
        /// </summary>
        DbAttempt GetLastAttempt(int scormId);

        DbScorm GetScormById(int scormId);

        DbCourse GetCourseById(int courseId);

        void UpdateCourseState(int courseId, CourseStatusEnum status);

        void RemoveCourse(int courseId);

        DbAttempt GetAttempt(int attemptId);

        void UpdateScormConfiguration(int scormId, string configuration);

        DbAttempt GetLastAttempt(string webServiceScormId);

        Account GetLastUserAccount();

        Account GetAccountByLogin(string name);

        void UpdateVersion();

        string GetSavedLanguage();

        void SaveLanguage(string languageCode);

        void UpdateLicense(bool license);

        void IncrementAttemptsCount(int dbScormId);

	    List<DbTrainingPlanCourse> GetTrainingPlanCourses(int trainingPlanId);

	    List<string> GetCourseWebServiceIds(List<int> downloadedIds);

	    int SaveTrainingPlanCourse(DbTrainingPlanCourse dbTrainingPlanCourse);

	    DbTrainingPlanCourse GetTrainingPlanCourseByCourseId(int courseId);

	    Dictionary<string, IEnumerable<string>> GetTrainingPlansMapping();

	    /// <summary>
	    /// Saves a plan row together with its course list in one call.
	    /// </summary>
	    int SaveTrainingPlan(DbCourse trainingPlan, List<Models.AppModels.TrainingPlanCourse> trainingPlanCourses);

	    void UpdateOpenCourseInAppSetting(bool value);
    }
}
