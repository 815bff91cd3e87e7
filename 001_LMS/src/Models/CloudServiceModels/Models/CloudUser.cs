using System;
using System.Collections.Generic;

namespace LMS.Models.CloudServiceModels.Models
{
    /// <summary>
    /// Represents information about the user.
    /// </summary>
    public class CloudUser
    {
        /// <summary>
        /// Gets or sets the department name of the user.
        /// </summary>
        public string Department { get; set; }

        /// <summary>
        /// Gets or sets the login name of the user.
        /// </summary>
        public string LoginName { get; set; }

        /// <summary>
        /// Gets or sets the job title of the user.
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// Gets or sets email of the user.
        /// </summary>
        public string Email { get; set; }

        /// <summary>
        /// Gets or sets the identifier of the manager of user.
        /// </summary>
        public Guid? ManagerId { get; set; }

        /// <summary>
        /// Gets or sets the manager of user.
        /// </summary>
        public string ManagerLoginName { get; set; }

        /// <summary>
        /// Gets or sets the manager of user.
        /// </summary>
        public virtual CloudUser Manager { get; set; }

        /// <summary>
        /// Gets or sets the enrollments of user.
        /// </summary>
        public virtual ICollection<CloudEnrollment> Enrollments { get; set; }

        /// <summary>
        /// Gets or sets the enrollment requests of user.
        /// </summary>
        public virtual ICollection<CloudEnrollmentRequests> EnrollmentRequests { get; set; }

        /// <summary>
        /// Gets or sets the certificates of user.
        /// </summary>
        public virtual ICollection<CloudCertificate> Certificates { get; set; }
    }
}
