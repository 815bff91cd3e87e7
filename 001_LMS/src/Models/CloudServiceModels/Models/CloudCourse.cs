using System;
using System.Collections.Generic;

namespace LMS.Models.CloudServiceModels.Models
{
    /// <summary>
    /// Represents a information about the course.
    /// </summary>
    public class CloudCourse
    {
        /// <summary>
        /// Gets or sets the identifier of course.
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// Gets or sets the course catalog identifier.
        /// </summary>
        public Guid? CourseCatalogId { get; set; }

        /// <summary>
        /// Gets or sets the title of the course.
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// Gets or sets the description of the course.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets the CEU of the course.
        /// </summary>
        public int? CEU { get; set; }

        /// <summary>
        /// Gets or sets whether the course displays in the catalog.
        /// </summary>
        public bool ShowInCatalog { get; set; }

        /// <summary>
        /// Gets or sets whether the course is required.
        /// </summary>
        public bool IsRequired { get; set; }

        /// <summary>
        /// Gets or sets whether the course is published.
        /// </summary>
        public bool IsPublished { get; set; }

        /// <summary>
        /// Gets or sets whether the course is expired.
        /// </summary>
        public bool IsEnded { get; set; }

        /// <summary>
        /// Gets or sets the course identifier.
        /// </summary>
        public string CourseID { get; set; }

        /// <summary>
        /// Gets or sets the duration of the course.
        /// </summary>
        public string Duration { get; set; }

        /// <summary>
        /// Gets or sets the course type.
        /// </summary>
        public CourseType CourseType { get; set; }

        /// <summary>
        /// Gets or sets the url to the image of the course.
        /// </summary>
        public string ImageUrl { get; set; }

        /// <summary>
        /// Gets or sets the certificate template identifier.
        /// </summary>
        public Guid? CertificateTemplateId { get; set; }

        /// <summary>
        /// Gets or sets whether the course has been deleted.
        /// </summary>
        public bool IsDeleted { get; set; }

        /// <summary>
        /// Gets or sets the info about a catalog.
        /// </summary>
        public virtual CloudCourseCatalog CourseCatalog { get; set; }

        /// <summary>
        /// Gets or sets the enrollments of course.
        /// </summary>
        public virtual ICollection<CloudEnrollment> Enrollments { get; set; }

        /// <summary>
        /// Gets or sets the quizzes of course.
        /// </summary>
        public virtual ICollection<CloudQuiz> Quizzes { get; set; }

        /// <summary>
        /// Gets or sets the scorm packages of course.
        /// </summary>
        public virtual ICollection<CloudScorm> Scorms { get; set; }

        /// <summary>
        /// Gets or sets the learning modules of course.
        /// </summary>
        public virtual ICollection<CloudLearningModule> LearningModules { get; set; }

        /// <summary>
        /// Gets or sets the assignments of course.
        /// </summary>
        public virtual ICollection<CloudAssignment> Assignments { get; set; }

        /// <summary>
        /// Gets or sets the SharepointWeb of the course.
        /// </summary>
        public virtual CloudSharepointWeb SharepointWeb { get; set; }

        /// <summary>
        /// Gets or sets the enrollment requests of the course.
        /// </summary>
        public virtual ICollection<CloudEnrollmentRequests> EnrollmentRequests { get; set; }

        /// <summary>
        /// Gets or sets the course info of the classroom course.
        /// </summary>
        public CloudClassroomCourseInfo ClassroomInfo { get; set; }

        /// <summary>
        /// Gets or sets the categories of course.
        /// </summary>
        public virtual ICollection<CloudCategory> Categories { get; set; }

        /// <summary>
        /// Gets or sets the admins of course.
        /// </summary>
        public virtual ICollection<CloudUser> Admins { get; set; }

        public ICollection<CloudApp> Apps { get; set; }
    }
}
