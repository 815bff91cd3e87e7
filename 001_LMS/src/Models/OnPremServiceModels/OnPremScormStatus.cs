/*
 * A user's attempt count on one SCORM package of a course, together with the final attempt record.
 */
using System;

namespace LMS.Models.OnPremServiceModels
{
    public class OnPremScormStatus
    {
        public Guid CourseId { get; set; }

        public Guid ScormId { get; set; }

        public string LoginName { get; set; }

        public int AttemptCount { get; set; }

        public OnPremAttempt FinalAttempt { get; set; }
    }
}
