/*
 * Registration states and SCORM/AICC content kinds used by the on-premises service models.
 */
using System;

namespace LMS.Models.OnPremServiceModels
{
    public enum OnPremScormType
    {
        SCORM = 0, AICC = 1
    }

    public enum OnPremRegistrationStatus
    {
        WaitForApproval = 0,

        /// <summary>
        /// Using it in code raises an obsolete warning; it keeps value 1, so later members keep
        /// their numbers.
        /// </summary>
        [Obsolete("Don't use this status.")]
        CourseWasRemoved = 1,
        Enrolled = 2,
        InWaitingList = 3,
        CourseCompleted = 4,
        Canceled = 5,
        CourseNotCompleted = 6,
        WaitCourseInCourseFlow = 7,
        CertificateExpired = 8,
        WaitForStartDate = 9,
        NotStarted = 10
    }
}
