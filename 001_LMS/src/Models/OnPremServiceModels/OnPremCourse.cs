/*
 * On-premises course data: type, category, description, optional start and end dates, id, title,
 * image and redirect URLs, and the course's SCORM packages.
 */
using System;
using System.Collections.Generic;
using LMS.Models.AppModels;

namespace LMS.Models.OnPremServiceModels
{
    public class OnPremCourse
    {
        public CourseType Type { get; set; }

        public string Category { get; set; }

        public string Description { get; set; }

        public DateTime? EndDate { get; set; }

        public Guid Id { get; set; }

        public List<OnPremScorm> Scorms { get; set; }

        public DateTime? StartDate { get; set; }

        public string Title { get; set; }

        public string ImageUrl { get; set; }

        public string RedirectUrl { get; set; }
    }
}
