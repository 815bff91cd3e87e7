/*
 * Row of the Courses table; the same type holds ordinary courses and training plans, told apart by
 * IsTrainingPlan, while IsPartOfTrainingPlan marks courses joined to a plan through
 * TrainingPlanCourses rows. AccountId scopes each row to one account.
 */
using LMS.Models.AppModels;
using LMS.Models.Enums;
using System;
using SQLite;


namespace LMS.DAL.Entities
{
    [Table("Courses")]
    public class DbCourse
    {
        public DbCourse()
        {

        }
        /// <summary>
        /// Copies every mapped property, Id included; when SaveTrainingPlan inserts such a copy,
        /// Insert replaces that Id with a new auto-increment key.
        /// </summary>
        public DbCourse(DbCourse course)
        {
            Id = course.Id;
            Name = course.Name;
            Description = course.Description;
            Image = course.Image;
            DefaultImage = course.DefaultImage;
            Status = course. Status;
            WebServiceCourseId = course.WebServiceCourseId;
            WebServiceEnrollmentId = course.WebServiceEnrollmentId;
            AccountId = course.AccountId;
            IsTrainingPlan = course.IsTrainingPlan;
            IsPartOfTrainingPlan = course.IsPartOfTrainingPlan;
            RedirectUrl = course.RedirectUrl;
            IsDeleted = course.IsDeleted;
            IsPublished = course.IsPublished;
            IsEnded = course.IsEnded;
            IsPending = course.IsPending;
            IsEnrolled = course.IsEnrolled;
        }
            [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public string Image { get; set; }

        public string DefaultImage { get; set; }

        public bool IsTrainingPlan { get; set; }

        public bool IsPartOfTrainingPlan { get; set; }

        public string RedirectUrl { get; set; }

        public bool IsDeleted { get; set; }
        public bool IsPublished { get; set; }
        public bool IsEnded { get; set; }
        public bool IsPending { get; set; }
        public bool IsEnrolled { get; set; }

        public CourseStatusEnum Status { get; set; }

        /// <summary>
        /// Matched by GetCourseByWebServiceId and used as the dictionary key in
        /// GetTrainingPlansMapping, where two plans with the same value make Add throw.
        /// </summary>
        public string WebServiceCourseId { get; set; }

        public int AccountId { get; set; }

        public Guid WebServiceEnrollmentId { get; set; }
    }
}
