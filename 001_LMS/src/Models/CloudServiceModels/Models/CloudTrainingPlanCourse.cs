using System;

namespace LMS.Models.CloudServiceModels.Models
{
    /// <summary>
    /// Represents training plan course information.
    /// </summary>
    public class CloudTrainingPlanCourse
    {
        /// <summary>
        /// Gets or sets the training plan identifier.
        /// </summary>
        public Guid TrainingPlanId { get; set; }

        /// <summary>
        /// Gets or sets the course identifier.
        /// </summary>
        public Guid CourseId { get; set; }

        /// <summary>
        /// Gets or sets the order of course in training plan.
        /// </summary>
        public int Order { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the course has prerequisite.
        /// </summary>
        public bool HasPrerequisite { get; set; }

        /// <summary>
        /// Gets or sets the course in training plan.
        /// </summary>
        public CloudCourse Course { get; set; }
    }
}
