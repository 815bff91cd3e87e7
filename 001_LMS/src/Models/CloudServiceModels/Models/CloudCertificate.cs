using System;

namespace LMS.Models.CloudServiceModels.Models
{
    /// <summary>
    /// Represents all information about the certificate.
    /// </summary>
    public class CloudCertificate
    {
        /// <summary>
        /// Gets or sets the id of the certificate.
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// Gets or sets the id of the course for which to generate the certificate.
        /// </summary>
        public Guid CourseId { get; set; }

        /// <summary>
        /// Gets the url of the certificate.
        /// </summary>
        public string ContentUrl { get; set; }

        /// <summary>
        /// Gets or sets whether the certificate is generated.
        /// </summary>
        public bool IsGenerated { get; set; }

        /// <summary>
        /// Gets or sets a status of the certificate.
        /// </summary>
        public CertificateStatus Status { get; set; }

        /// <summary>
        /// Gets or sets date of issue of the certificate.
        /// </summary>
        public DateTime Issued { get; set; }

        /// <summary>
        /// Gets or sets date of expiration of the certificate.
        /// </summary>
        public DateTime? Expiry { get; set; }

        /// <summary>
        /// Gets or sets the login name of the user.
        /// </summary>
        public string UserLoginName { get; set; }

        public CloudUser User { get; set; }

        public CloudCourse Course { get; set; }
    }
}
