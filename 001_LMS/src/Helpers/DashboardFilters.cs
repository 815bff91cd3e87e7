using System.Collections.Generic;
using System.Linq;
using LMS.Models.Enums;
using LMS.ViewModels;

namespace LMS.Helpers
{
    /// <summary>
    /// The rules of the My Training tabs. A pending course (awaiting approval) shows only under
    /// Pending; an ended one only under All, Completed (when completed) and Ended.
    /// </summary>
    public static class DashboardFilters
    {
        public static bool AllTabFilter(CourseViewModel course)
        {
            return true;
        }

        /// <summary>
        /// Courses still to be done and still open: not completed, ended, pending, deleted or
        /// unpublished.
        /// </summary>
        public static bool CurrentTrainingTabFilter(CourseViewModel course)
        {
            return course.Course.Status != CourseStatusEnum.Completed && IsOpen(course);
        }

        public static bool InProgressTabFilter(CourseViewModel course)
        {
            return course.Course.Status == CourseStatusEnum.InProgress && IsOpen(course);
        }

        public static bool CompletedTabFilter(CourseViewModel course)
        {
            return course.Course.Status == CourseStatusEnum.Completed && !course.Course.IsPending;
        }

        public static bool PendingTabFilter(CourseViewModel course)
        {
            return course.Course.IsPending;
        }

        public static bool EndedTabFilter(CourseViewModel course)
        {
            return course.Course.IsEnded && !course.Course.IsPending;
        }

        /// <summary>
        /// Tells whether a training plan in the list holds the course, per the mapping of training
        /// plan ids to the ids of their courses.
        /// </summary>
        public static bool IsIncludedInTrainingPlan(string courseId, Dictionary<string, IEnumerable<string>> trainingPlansMapping,
            IEnumerable<CourseViewModel> courses)
        {
            IEnumerable<string> courseIds;
            return trainingPlansMapping != null && courses.Any(c => c.Course.IsTrainingPlan
                && trainingPlansMapping.TryGetValue(c.Course.WebServiceCourseId, out courseIds)
                && courseIds.Contains(courseId));
        }

        private static bool IsOpen(CourseViewModel course)
        {
            return !course.Course.IsPending && !course.Course.IsEnded && !course.Course.IsDeleted && course.Course.IsPublished;
        }
    }
}
