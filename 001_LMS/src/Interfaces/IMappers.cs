/*
 * Converts between the on-prem and cloud web service models, local database entities and app
 * models. Attempts map both ways, with a login name added when mapping out. Courses, SCORM
 * packages and training plans map from either service, and the on-prem ones need the service base
 * URL. A single course status maps to a nullable status. The list overload combines course
 * statuses, courses and curriculum prerequisite statuses into one non-null status.
 */
using LMS.DAL.Entities;
using LMS.Models.AppModels;
using LMS.Models.CloudServiceModels.Models;
using LMS.Models.Enums;
using LMS.Models.OnPremServiceModels;
using System.Collections.Generic;

namespace LMS.Interfaces
{
	public interface IMappers
	{
		OnPremAttempt MapToOnPremAttempt(DbAttempt attempt, string loginName);
		CloudScormAttempt MapToCloudAttempt(DbAttempt attempt, string loginName);
		DbAttempt MapToDbAttempt(OnPremAttempt lastAttempt);
		DbAttempt MapToDbAttempt(CloudScormAttempt lastAttempt);
		List<Course> MapToCourses(IEnumerable<OnPremCourseStatus> courseStatuses, string serviceBaseUrl);
		CourseStatusEnum? GetCourseStatus(OnPremCourseStatus courseStatus);
		CourseStatusEnum? MapToCourseStatus(CoursePassingStatus courseStatus);
		CourseStatusEnum MapToCourseStatus(List<OnPremCourseStatus> courseStatuses, List<OnPremCourse> courses, List<OnPremCurriculumStatus> curriculumPrerequisiteStatuses);
		List<Course> MapToCourses(IEnumerable<CloudEnrollment> enrollments);
		List<Scorm> MapToScorms(List<OnPremScorm> scorms);
		List<Scorm> MapToScorms(CloudCourse course);
		List<TrainingPlanCourse> MapToTrainingPlan(CloudTrainingPlanInfo trainingPlan, string accountLoginName);
		List<Course> MapToCourses(List<OnPremCurriculumStatus> curriculumStatuses);
		List<TrainingPlanCourse> MapToTrainingPlan(OnPremCurriculumStatus curriculumStatus, string serviceBaseUrl);
	    Course MapToCourse(OnPremCourseStatus courseStatus, string accountBaseUrl);
    }
}
