/*
 * On-premises curriculum: descriptive text fields, publication and prerequisite flags, creation
 * and end dates, an optional due-date day count, and its courses. Prerequisites are either courses
 * or other curricula.
 */
using System;
using System.Collections.Generic;

namespace LMS.Models.OnPremServiceModels
{
    public class OnPremCurriculum
    {
        public string Roles { get; set; }

        public string Jobs { get; set; }

        public string Audience { get; set; }

        public string Description { get; set; }

        public DateTime? EndDate { get; set; }

        public Guid Id { get; set; }

        public bool IsPublished { get; set; }

        public string Title { get; set; }

        public int? DueDateDays { get; set; }

        public bool PrerequisitesEnabled { get; set; }

        public DateTime CreationDate { get; set; }

        public int Key { get; set; }

        public List<OnPremCourse> Courses { get; set; }

        public List<OnPremCourse> CoursePrerequisites { get; set; }

        /// <summary>
        /// This list holds the same type, so curriculum prerequisites can nest into a tree of
        /// OnPremCurriculum objects.
        /// </summary>
        public List<OnPremCurriculum> CurriculumPrerequisites { get; set; }
    }
}
