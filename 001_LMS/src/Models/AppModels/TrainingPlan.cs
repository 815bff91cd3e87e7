/*
 * App-side training plan and its child courses, both built on database course entities.
 * TrainingPlan holds a list of TrainingPlanCourse entries and a download status supplied when it
 * is built. Each TrainingPlanCourse wraps a Course; assigning that Course marks it as part of a
 * training plan and copies its Id into CourseId, which keeps the link entity consistent with the
 * wrapped course.
 */
using System.Collections.Generic;
using System.Linq;
using LMS.DAL.Entities;
using LMS.Interfaces;
using LMS.Models.Enums;

namespace LMS.Models.AppModels
{
    /// <summary>
    /// This class wraps db training plan.
    /// </summary>
    public class TrainingPlan: DbCourse, IDownloadableEntity
    {
        public TrainingPlan()
        {
        }

        public TrainingPlan(DbCourse dbCourse, CourseDownloadStatusEnum courseDownloadStatus)
            : base(dbCourse)
        {
            DownloadStatus = courseDownloadStatus;
        }

        public List<TrainingPlanCourse> Courses { get; set; }

        public CourseDownloadStatusEnum DownloadStatus { get; set; }

        public bool IsContainScormCourses
        {
            // Returns false when the list is null, and skips entries whose Course is null instead
            // of throwing.
            get { return Courses != null && Courses.Any(c => c.Course != null && c.Course.IsScormCourse); }
        }
    }

    /// <summary>
    /// Wraps and additional child courses of training plans
    /// </summary>
    public class TrainingPlanCourse: DbTrainingPlanCourse
    {
        private Course _course;

        public TrainingPlanCourse()
        {
        }

        public TrainingPlanCourse(DbTrainingPlanCourse course)
            : base(course)
        {
        }

        public Course Course
        {
            get { return _course; }
            set
            {
                _course = value;
                // Assigning null clears the course but leaves CourseId and the earlier course's
                // flag as they were.
                if (_course != null)
                {
                    _course.IsPartOfTrainingPlan = true;
                    CourseId = Course.Id;
                }
            }
        }
    }
}
