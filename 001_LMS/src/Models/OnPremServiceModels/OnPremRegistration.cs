/*
 * On-premises registration of a user on a course: an integer status with a details text, an
 * optional offering id, created, start, end, completed and expiration dates, a score, a URL and
 * the course itself.
 */
using System;

namespace LMS.Models.OnPremServiceModels
{
    public class OnPremRegistration
    {
        public int Status { get; set; }

        public int? CourseOfferingId { get; set; }

        public DateTime? CompletedDate { get; set; }

        public DateTime? CreatedDate { get; set; }

        public Guid CourseID { get; set; }

        public DateTime? EndDate { get; set; }

        public DateTime? ExpirationDate { get; set; }

        public Guid Id { get; set; }

        public string Name { get; set; }

        public double? Score { get; set; }

        public DateTime? StartDate { get; set; }

        public string StatusDetails { get; set; }

        public string Url { get; set; }

        public OnPremCourse Course { get; set; }
    }
}
