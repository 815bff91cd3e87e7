using System;
using System.Collections.Generic;

namespace LMS.Models.CloudServiceModels.Models
{
    public class CloudAssignment
    {
        /// <summary>
        /// Gets or sets a assignment's id.
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// Gets or sets a course id.
        /// </summary>
        public Guid CourseId { get; set; }

        /// <summary>
        /// Gets or sets the title of the assignment to be completed.
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// Gets or sets the description for the assignment.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets a tags for the assignment.
        /// </summary>
        public string Tags { get; set; }

        /// <summary>
        /// Open date for submitting the assignment.
        /// </summary>
        public DateTime OpenDate { get; set; }

        /// <summary>
        /// Last day to submit the assignment.
        /// </summary>
        public DateTime DueDate { get; set; }

        /// <summary>
        /// Gets or sets a close date for submitting the assignment.
        /// </summary>
        public DateTime? CloseDate { get; set; }

        public CloudCourse Course { get; set; }

        public ICollection<CloudAssignmentTask> AssignmentTasks { get; set; }
    }
}
