using System;

namespace LMS.Models.CloudServiceModels.Models
{
    /// <summary>
    /// Represents a information about user attempt on Scorm
    /// </summary>
    public class CloudScormAttempt
    {
        /// <summary>
        /// Gets or sets the identifier of attempt.
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// Gets or sets the identifier of scorm.
        /// </summary>
        public Guid ScormId { get; set; }

        /// <summary>
        /// Gets or sets the identifier of enrollment.
        /// </summary>
        public Guid EnrollmentId { get; set; }

        /// <summary>
        /// Gets or sets the completion status.
        /// </summary>
        public bool? CompletionStatus { get; set; }

        /// <summary>
        /// Gets or sets the success status.
        /// </summary>
        public bool? SuccessStatus { get; set; }

        /// <summary>
        /// Gets or sets the points.
        /// </summary>
        public int? Points { get; set; }

        /// <summary>
        /// Gets or sets the scale.
        /// </summary>
        public float? Scale { get; set; }

        /// <summary>
        /// Gets or sets the progress.
        /// </summary>
        public float? Progress { get; set; }

        /// <summary>
        /// Gets or sets the alternate progress.
        /// </summary>
        public float? AlternateProgress { get; set; }

        /// <summary>
        /// Gets or sets the version of attempt.
        /// </summary>
        public int Version { get; set; }

        /// <summary>
        /// Gets or sets the creation date of attempt.
        /// </summary>
        public System.DateTime CreatedAt { get; set; }

        /// <summary>
        /// Gets or sets the last modification date of attempt.
        /// </summary>
        public System.DateTime ModifiedAt { get; set; }

        /// <summary>
        /// Gets or sets the  status for all scorm suspend data in JSON format.
        /// </summary>
        public string State { get; set; }

        /// <summary>
        /// Gets or sets the link to scorm.
        /// </summary>
        public CloudScorm Scorm { get; set; }

        /// <summary>
        /// Gets or sets the link to enrollment.
        /// </summary>
        public CloudEnrollment Enrollment { get; set; }
    }
}
