using System;

namespace LMS.Models.CloudServiceModels.Models
{
    /// <summary>
    /// Represents a learning module user status.
    /// </summary>
    public class CloudLearningModuleUserStatus
    {
        /// <summary>
        /// Gets or sets the identifier of learning module.
        /// </summary>
        public Guid LearningModuleId { get; set; }

        /// <summary>
        /// Gets or sets the identifier of enrollment.
        /// </summary>
        public Guid EnrollmentId { get; set; }

        /// <summary>
        /// Gets or sets the count of attempts.
        /// </summary>
        public int AttemptsCount { get; set; }

        /// <summary>
        /// Gets or sets the status of user.
        /// </summary>
        public LearnerStatus Status { get; set; }

        /// <summary>
        /// Gets or sets the percent of completing a module.
        /// </summary>
        public int? PercentOfCompleting { get; set; }

        /// <summary>
        /// Gets or sets the link to learning module.
        /// </summary>
        public CloudLearningModule LearningModule { get; set; }

        /// <summary>
        /// Gets or sets the link to enrollment.
        /// </summary>
        public CloudEnrollment Enrollment { get; set; }
    }
}
