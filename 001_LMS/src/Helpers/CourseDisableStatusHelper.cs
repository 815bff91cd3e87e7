/*
 * Chooses the user-facing warning text for a course that cannot be opened, checking the disable
 * conditions in a fixed priority order.
 */
using LMS.Models.AppModels;
using LMS.Models.Enums;
using LMS.Resources;

namespace LMS.Helpers
{
    public static class CourseDisableStatusHelper
    {
        /// <summary>
        /// Gets the message for course disable conditions
        /// </summary>
        public static string GetWarningMessage(Course course)
        {
            // Order matters, because the first matching check wins. For example, a locked course
            // that is also deleted still gets the locked message.
            if (course.Status == CourseStatusEnum.Locked)
            {
                return AppResources.CourseLockedMessage;
            }

            if (course.IsDeleted || course.IsEnded || course.IsPublished == false)
            {
                return AppResources.CourseIsNotLongerAvailable;
            }

            if (course.IsPending)
            {
                return AppResources.CoursePendingMessage;
            }

            if (course.IsEnrolled == false)
            {
                return  AppResources.EnrollError;
            }

            // Reached when no earlier check matches, such as for a published, active, enrolled
            // course; it falls back to the offline-unsupported message.
            return AppResources.CourseNotSupportOffline;
        }
    }
}
