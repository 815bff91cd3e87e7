/*
 * Enrollment states and combinable course kinds for app-side models.
 */
using System;

namespace LMS.Models.AppModels
{
    public enum CourseEnrollStatusEnum
    {
        Active = 0, Awaiting = 1, Cancelled = 2, Expired = 3, NotEnrolled = 4
    }

    /// <summary>
    /// Each value is a distinct bit, so Online | Webinar gives 34.
    /// </summary>
    [Flags]
    public enum CourseType
    {
        Online = 2, OfflineClassroom = 4, OnlineClassroom = 8, CourseFlow = 16, Webinar = 32, ContentPackage = 64, Material = 128, External = 256
    }
}
