using System;
using System.Collections.Generic;

namespace LMS.Models.CloudServiceModels.Models
{
    /// <summary>
    /// Represents information about the course enrollment.
    /// </summary>
    public class CloudEnrollment
    {
        /// <summary>
        /// Gets or sets the enrollment identifier.
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// Gets or sets the course identifier.
        /// </summary>
        public Guid CourseId { get; set; }

        /// <summary>
        /// Gets or sets the user identifier.
        /// </summary>
        public Guid UserId { get; set; }

        /// <summary>
        /// Gets or sets the login name of the user.
        /// </summary>
        public string UserLoginName { get; set; }

        /// <summary>
        /// Gets or sets the roles levels of user.
        /// </summary>
        public IEnumerable<UserRole> Roles { get; set; }

        /// <summary>
        /// Gets or sets the registration date of user on the course.
        /// </summary>
        public DateTime? RegistrationDate { get; set; }

        /// <summary>
        /// Gets or sets the start date of the course.
        /// </summary>
        public DateTime? StartDate { get; set; }

        /// <summary>
        /// Gets or sets the completion date of the course.
        /// </summary>
        public DateTime? CompletionDate { get; set; }

        /// <summary>
        /// Gets or sets the registration status of user on the course.
        /// </summary>
        public RegistrationStatus RegistrationStatus { get; set; }

        /// <summary>
        /// Gets or sets the course passing status.
        /// </summary>
        public CoursePassingStatus CoursePassingStatus { get; set; }

        /// <summary>
        /// Gets or sets the certificate identifier of the user.
        /// </summary>
        public Guid? CertificateId { get; set; }

        /// <summary>
        /// Gets or sets the count of the course CEU which would get user.
        /// </summary>
        public int? CEU { get; set; }

        /// <summary>
        /// Gets or sets the due date.
        /// </summary>
        public DateTime? DueDate { get; set; }

        /// <summary>
        /// Gets or sets the end date.
        /// </summary>
        public DateTime? EndDate { get; set; }

        /// <summary>
        /// Gets or sets whether the enrollment is a part of a training plan.
        /// </summary>
        public bool IsPartOfTrainingPlan { get; set; }

        /// <summary>
        /// Gets or sets whether the enrollment can unenroll.
        /// </summary>
        public bool CanUnenroll { get; set; }

        /// <summary>
        /// Gets or sets the link to course.
        /// </summary>
        public virtual CloudCourse Course { get; set; }

        /// <summary>
        /// Gets or sets the link to user.
        /// </summary>
        public virtual CloudUser User { get; set; }

        /// <summary>
        /// Gets or sets the link to certificate.
        /// </summary>
        public virtual CloudCertificate Certificate { get; set; }

        /// <summary>
        /// Gets or sets the status for user on quizzes.
        /// </summary>
        public virtual ICollection<CloudQuizUserStatus> QuizUserStatuses { get; set; }

        /// <summary>
        /// Gets or sets the status for scorms.
        /// </summary>
        public virtual ICollection<CloudScormUserStatus> ScormUserStatuses { get; set; }

        /// <summary>
        /// Gets or sets the status for user on learning modules.
        /// </summary>
        public virtual ICollection<CloudLearningModuleUserStatus> LearningModuleUserStatuses { get; set; }

        /// <summary>
        /// Gets or sets the tasks for user.
        /// </summary>
        public virtual ICollection<CloudAssignmentTask> AssignmentTasks { get; set; }

        /// <summary>
        /// Gets or sets the course approvers.
        /// </summary>
        public virtual IEnumerable<CloudUser> Approvers { get; set; }
    }
}
