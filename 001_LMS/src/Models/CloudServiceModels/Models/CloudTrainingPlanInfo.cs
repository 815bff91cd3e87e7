using System;
using System.Collections.Generic;

namespace LMS.Models.CloudServiceModels.Models
{
    public class CloudTrainingPlanInfoResult
    {
        public List<CloudTrainingPlanInfo> value { get; set; }
    }

    /// <summary>
    /// Represents training plan information.
    /// </summary>
    public class CloudTrainingPlanInfo
    {
        /// <summary>
        /// Gets or sets the identifier of training plan.
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// Gets or sets the courses of the training plan.
        /// </summary>
        public virtual ICollection<CloudTrainingPlanCourse> Courses { get; set; }
    }
}
