using System;
using System.Collections.Generic;

namespace LMS.Models.CloudServiceModels.Models
{
    /// <summary>
    /// Represents a information about the learning module.
    /// </summary>
    public class CloudLearningModule
    {
        /// <summary>
        /// Gets or sets the identifier of learning module.
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// Gets or sets a course id.
        /// </summary>
        public Guid CourseId { get; set; }

        /// <summary>
        /// Gets or sets the title of the learning module.
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// Gets or sets the description of the learning module.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets a information about user attempts.
        /// </summary>
        public ICollection<CloudLearningModuleUserStatus> UserStatuses { get; set; }

        /// <summary>
        /// Gets or sets a link to course.
        /// </summary>
        public CloudCourse Course { get; set; }
    }
}
