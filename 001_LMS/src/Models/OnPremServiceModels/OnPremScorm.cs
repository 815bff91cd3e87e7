/*
 * One SCORM package of an on-premises course: ids, title, description, handler URL, an integer
 * type and its configuration.
 */
using System;

namespace LMS.Models.OnPremServiceModels
{
    public class OnPremScorm
    {
        public Guid CourseId { get; set; }

        public string Description { get; set; }

        public Guid Id { get; set; }

        public string Title { get; set; }

        public string HandlerUrl { get; set; }

        public int Type { get; set; }

        public OnPremConfiguration Configuration { get; set; }
    }
}
