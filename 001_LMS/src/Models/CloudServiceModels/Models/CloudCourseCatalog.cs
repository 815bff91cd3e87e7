using System;
using System.Collections.Generic;

namespace LMS.Models.CloudServiceModels.Models
{
    /// <summary>
    /// Represents course catalog information.
    /// </summary>
    public class CloudCourseCatalog
    {
        /// <summary>
        /// Gets or sets the catalog identifier.
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// Gets or sets the catalog title.
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// Gets or sets info about courses of catalog.
        /// </summary>
        public virtual ICollection<CloudCourse> Courses { get; set; }

        public virtual CloudSharepointWeb SharepointWeb { get; set; }
    }
}
