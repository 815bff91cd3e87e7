using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace LMS.Models.CloudServiceModels.Models
{
    /// <summary>
    /// Represents a informotion about the Scorm
    /// </summary>
    public class CloudScorm
    {
        /// <summary>
        /// Gets or sets the identifier of the scorm.
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// Gets or sets the title of the scorm.
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// Gets or sets the description of the scorm.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets the configuration of the scorm.
        /// </summary>
        public string Configuration { get; set; }

        /// <summary>
        /// Gets or sets the content type of the scorm.
        /// </summary>
        public CloudContentType ContentType { get; set; }

        /// <summary>
        /// Gets or sets the version of the scorm.
        /// </summary>
        public int Version { get; set; }

        /// <summary>
        /// Gets or sets the location of the scorm.
        /// </summary>
        [IgnoreDataMember]
        public string Location { get; set; }

        /// <summary>
        /// Gets or sets the statuses of the scorm.
        /// </summary>
        public virtual ICollection<CloudScormUserStatus> UserStatuses { get; set; }

        /// <summary>
        /// Gets or sets the courses of the scorm.
        /// </summary>
        public virtual ICollection<CloudCourse> Courses { get; set; }
    }
}
