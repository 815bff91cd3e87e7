using System;

namespace LMS.Models.CloudServiceModels.Models
{
    /// <summary>
    /// Task for user enrolled on the course.
    /// </summary>
    public class CloudAssignmentTask
    {
        /// <summary>
        /// Gets or sets a identifier of the task.
        /// </summary>
        public Guid AssignmentId { get; set; }

        /// <summary>
        /// Gets or sets the login name of the user.
        /// </summary>
        public string UserLoginName { get; set; }

        /// <summary>
        /// Gets or sets a last date of submitting the task.
        /// </summary>
        public DateTime? SubmissionDate { get; set; }

        /// <summary>
        /// Gets or sets a status of the task.
        /// </summary>
        public TaskStatus Status { get; set; }

        /// <summary>
        /// Gets or sets a grade of the task.
        /// </summary>
        public decimal? Grade { get; set; }

        /// <summary>
        /// Gets or sets a due status of the task.
        /// </summary>
        public TaskDueStatus DueStatus { get; set; }

        public CloudUser User { get; set; }

        public CloudAssignment Assignment { get; set; }
    }
}
