using System;

namespace LMS.Models.CloudServiceModels.Models
{
    /// <summary>
    /// Represents a information about the user status on the quiz.
    /// </summary>
    public class CloudQuizUserStatus
    {
        /// <summary>
        /// Gets or sets the identifier of quiz.
        /// </summary>
        public Guid QuizId { get; set; }

        /// <summary>
        /// Gets or sets the identifier of enrollment.
        /// </summary>
        public Guid EnrollmentId { get; set; }

        /// <summary>
        /// Gets or sets the count of attempts.
        /// </summary>
        public int AttemptsCount { get; set; }

        /// <summary>
        /// Gets or sets the attempt status.
        /// </summary>
        public AttemptStatus Status { get; set; }

        /// <summary>
        /// Gets or sets the progress of user on the quiz.
        /// </summary>
        public decimal Progress { get; set; }

        /// <summary>
        /// Gets or sets the link to quiz.
        /// </summary>
        public virtual CloudQuiz Quiz { get; set; }

        /// <summary>
        /// Gets or sets the link to enrollment.
        /// </summary>
        public virtual CloudEnrollment Enrollment { get; set; }
    }
}
