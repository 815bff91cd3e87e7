/*
 * A user's attempt count on one learning path of a course, together with the final attempt record.
 */
using System;

namespace LMS.Models.OnPremServiceModels
{
    public class OnPremLearningPathStatus
    {
        public Guid LearningPathId { get; set; }

        public int AttemptCount { get; set; }

        public Guid CourseId { get; set; }

        public string LoginName { get; set; }

        public OnPremAttempt FinalAttempt { get; set; }
    }
}
