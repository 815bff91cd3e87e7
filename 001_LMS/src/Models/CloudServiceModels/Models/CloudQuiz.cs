using System;
using System.Collections.Generic;

namespace LMS.Models.CloudServiceModels.Models
{
    /// <summary>
    /// Represents information about quiz.
    /// </summary>
    public class CloudQuiz
    {
        /// <summary>
        /// Gets or sets the quiz identifier.
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// Gets or sets the title of quiz.
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// Gets or sets the description of quiz.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets the maximum attempts user could take.
        /// </summary>
        public int? MaxAttemptsLimit { get; set; }

        /// <summary>
        /// Gets or sets the passing percentage.
        /// </summary>
        public int PassingPercentage { get; set; }

        /// <summary>
        /// Gets or sets the status for user on quizzes.
        /// </summary>
        public virtual ICollection<CloudQuizUserStatus> UserStatuses { get; set; }

        /// <summary>
        /// Gets or sets the all courses.
        /// </summary>
        public virtual ICollection<CloudCourse> Courses { get; set; }
    }
}
