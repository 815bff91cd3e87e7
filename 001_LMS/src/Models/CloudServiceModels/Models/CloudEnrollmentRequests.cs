using System;

namespace LMS.Models.CloudServiceModels.Models
{
    /// <summary>
    /// EnrollmentRequests dictionary element
    /// </summary>
    public class CloudEnrollmentRequests
    {
        /// <summary>
        /// Gets or sets the enrollment identifier.
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// Gets or sets the course identifier.
        /// </summary>
        public Guid CourseId { get; set; }

        /// <summary>
        /// Gets or sets the status of enrollment.
        /// </summary>
        public EnrollmentStatus Status { get; set; }

        /// <summary>
        /// Gets or sets the login name of the user.
        /// </summary>
        public string UserLoginName { get; set; }

        /// <summary>
        /// Gets or sets the reject message.
        /// </summary>
        public string RejectMessage { get; set; }

        public virtual CloudUser User { get; set; }

        public virtual CloudCourse Course { get; set; }
    }
}
