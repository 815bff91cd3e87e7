/*
 * A user's attempt count on one quiz of a course, together with the final attempt record.
 */
using System;

namespace LMS.Models.OnPremServiceModels
{
    public class OnPremQuizStatuses
    {
        public Guid QuizId { get; set; }

        public int AttemptCount { get; set; }

        public Guid CourseId { get; set; }

        public string LoginName { get; set; }

        public OnPremAttempt FinalAttempt { get; set; }
    }
}
