/*
 * Enumerations for the cloud-service models. They cover app kinds, states for attempts,
 * certificates, enrollment, learners, registration and tasks, course and content types, and user
 * roles. Where members have explicit numbers, those numbers fix the underlying values.
 */
using System;

namespace LMS.Models.CloudServiceModels.Models
{
    public enum AppType
    {
        None,
        Scorm,
        CourseCatalog,
        Assignments,
        LearningPath,
        Quiz
    }

    public enum AttemptStatus
    {
        NotStarted, InProgress, Passed, Failed
    }

    public enum CertificateStatus
    {
        Valid, Expiring, Expired
    }

    public enum CloudContentType
    {
        Scorm = 1, Aicc = 2
    }

    public enum CoursePassingStatus
    {
        Completed, NotStarted, InProgress
    }

    /// <summary>
    /// Numbering skips 2, so ClassRoom is 3 and TrainingPlan is 4.
    /// </summary>
    public enum CourseType
    {
        ELearning = 1,
        ClassRoom = 3,
        TrainingPlan = 4,
    }

    public enum EnrollmentFlowType
    {
        AutomaticApproval = 0, LineManagerApproval = 1, LMSAdministratorsApproval = 2, CustomApproval = 3
    }

    public enum EnrollmentStatus
    {
        Awaiting = 0,
        Enrolled = 1,
        Rejected = 2,
        Cancelled = 3,
    }

    public enum LearnerStatus
    {
        NotStarted,
        InProgress,
        Failed,
        Completed
    }

    public enum RegistrationStatus
    {
        Active = 0, Awaiting = 1, Cancelled = 2, Expired = 3
    }

    /// <summary>
    /// Shares values 1 to 4 with TaskStatus and adds Overdue and Closed.
    /// </summary>
    public enum TaskDueStatus
    {
        NotStarted = 1, Submitted = 2, Returned = 3, Completed = 4, Overdue = 5, Closed = 6
    }

    public enum TaskStatus
    {
        NotStarted = 1, Submitted = 2, Returned = 3, Completed = 4
    }

    /// <summary>
    /// None is zero, so a role with no flags set equals None; Learner | Teacher gives 3.
    /// </summary>
    [Flags]
    public enum UserRole
    {
        None = 0,
        Learner = 1,
        Teacher = 2,
    }
}
