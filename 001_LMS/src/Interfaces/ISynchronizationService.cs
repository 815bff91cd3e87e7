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
	    Task<T> SynchronizeCourseAttemptsAndStatus<T>(T course, Account account) where T : DbCourse, IDownloadableEntity;
	    bool CheckCoursesWereChanged(List<TrainingPlanCourse> courses, int trainingPlanId, bool isCourseDownloaded);
	    bool CheckScormsWereChanged(List<Scorm> scorms, int courseId, bool isCourseDownloaded);
	    Task RemoveCourse(int courseId, bool isRecursiveCall = false);
        Task<List<Scorm>> SynchronizeScorms(List<Scorm> scorms, Account account, string webServiceCourseId, Guid enrollmentId, int courseId, bool isCourseDownloaded, bool isInternetEnable);
    }
}
