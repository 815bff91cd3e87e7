/*
 * Loads the course catalog and each course's or training plan's content, and downloads them.
 * Content and download calls return an object of the same type they were given.
 */
using LMS.Models.AppModels;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace LMS.Interfaces
{
	public interface ICourseService
	{
		Task<AllTrainingsResult> GetAllCourses();
		Task<Course> GetCourseContent(Course course);
		Task<TrainingPlan> GetTrainingPlanContent(TrainingPlan trainingPlan);
		Task<IEnumerable<TrainingPlanCourse>> GetTrainingPlanCourses(string trainingPlanId, int localTrainingPlanId);
		Task<TrainingPlan> DownloadTrainingPlan(TrainingPlan trainingPlan);
		Task<Course> DownloadCourse(Course course);
	    Task<Course> GetCourse(Guid courseId);
	}
}
