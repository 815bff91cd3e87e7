/*
 * Lists the operations each web service backend offers: login, course and training plan lists,
 * SCORM archives, statuses and content URLs, license status and attempt upload. Every call except
 * GetBaseUrls takes the signed-in Account.
 */
using LMS.DAL.Entities;
using LMS.Models.AppModels;
using LMS.Models.CloudServiceModels.Models;
using LMS.Models.Enums;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace LMS.Interfaces
{
	public interface IWebServiceRepository
	{
		/// <summary>
		/// Returns pairs of service type and URL for a login.
		/// </summary>
		Task<List<Tuple<WebServiceTypeEnum, string>>> GetBaseUrls(string login);

		Task<AllTrainingsResult> GetAllCourses(Account account);

		Task<Stream> GetScormArchive(Account account, string scormId);

		Task<List<ScormStatus>> GetScormStatuses(Account account, string courseId, Guid enrollmentId);


		Task SendAttempt(Account account, DbAttempt newAttempt);

		Task<Account> LoginUser(Account account);

		Task<HttpClient> GetHttpClient(Account account);

		Task<List<Scorm>> GetScorms(Account account, string webServiceCourseId);

		/// <summary>
		/// The status is nullable, and isTrainingPlan tells it whether courseId names a training
		/// plan.
		/// </summary>
		Task<CourseStatusEnum?> GetCourseStatus(Account account, string courseId, bool isTrainingPlan);

		Task<string> GetScormContentUrl(Account account, string webServiceCourseId, string scormId, int version);

		Task<bool> GetLicenseStatus(Account account);

		Task<List<TrainingPlanCourse>> GetTrainingPlan(Account account, string courseId);
	    Task<List<TrainingPlanCourse>> GetExpandedTrainingPlan(Account account, string courseId);
        Task<Course> GetCourseById(Account account, Guid courseId);
    }
}
