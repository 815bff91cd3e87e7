/*
 * Syncs local data with the web service: sends attempts, refreshes courses, license status and
 * SCORM lists, and removes courses.
 */
using LMS.DAL.Entities;
using LMS.Models.AppModels;
using LMS.Models.Enums;
using LMS.Models.OnPremServiceModels;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace LMS.Interfaces
{
	public interface ISynchronizationService
	{
		Task SendAttempts(string courseId = null);
		Task<List<Course>> SynchronizeAllLocalDb(List<Course> trainingsAllCourses);
		Task SynchronizeLicenseStatus();
		Task<bool> GetSyncStatus();
	    /// <summary>
	    /// Constrained to types that are both DbCourse and IDownloadableEntity, and returns that
	    /// same type.
	    /// </summary>
	    Task<T> SynchronizeCourseAttemptsAndStatus<T>(T course, Account account) where T : DbCourse, IDownloadableEntity;
	    /// <summary>
	    /// Both change checks return a bool and take a flag for whether the course is downloaded.
	    /// </summary>
	    bool CheckCoursesWereChanged(List<TrainingPlanCourse> courses, int trainingPlanId, bool isCourseDownloaded);
	    bool CheckScormsWereChanged(List<Scorm> scorms, int courseId, bool isCourseDownloaded);
	    /// <summary>
	    /// isRecursiveCall defaults to false for outside callers.
	    /// </summary>
	    Task RemoveCourse(int courseId, bool isRecursiveCall = false);
        Task<List<Scorm>> SynchronizeScorms(List<Scorm> scorms, Account account, string webServiceCourseId, Guid enrollmentId, int courseId, bool isCourseDownloaded, bool isInternetEnable);
    }
}
