using System;

namespace LMS.Models.CloudServiceModels.Models
{
    /// <summary>
    /// Represents a informotion about user status
    /// </summary>
    public class CloudScormUserStatus
    {
        /// <summary>
        /// Gets or sets the identifier of scorm.
        /// </summary>
        public Guid ScormId { get; set; }

        /// <summary>
        /// Gets or sets the identifier of enrollment.
        /// </summary>
        public Guid EnrollmentId { get; set; }

        /// <summary>
        /// Gets or sets the points.
        /// </summary>
        public int? Points { get; set; }

        /// <summary>
        /// Gets or sets the scale.
        /// </summary>
        public float? Scale { get; set; }

        /// <summary>
        /// Gets or sets the status.
        /// </summary>
        public AttemptStatus Status { get; set; }

        /// <summary>
        /// Gets or sets the progress.
        /// </summary>
        public decimal Progress { get; set; }

        /// <summary>
        /// Gets or sets the count of attempts of the user.
        /// </summary>
        public int AttemptsCount { get; set; }

        /// <summary>
        /// Gets or sets the link to the scorm.
        /// </summary>
        public virtual CloudScorm Scorm { get; set; }

        /// <summary>
        /// Gets or sets the link to the enrollment.
        /// </summary>
        public virtual CloudEnrollment Enrollment { get; set; }

        /// <summary>
        /// Gets or sets the attempt identifier.
        /// </summary>
        public Guid? AttemptId { get; set; }

        /// <summary>
        /// Gets or sets the link to attempt.
        /// </summary>
        public virtual CloudScormAttempt Attempt { get; set; }
    }
}
