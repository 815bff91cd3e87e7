/*
 * On-premises record of one SCORM attempt by a user on a course. It holds the attempt, course and
 * SCORM ids, creation and modification dates, nullable completion and success flags, points, scale
 * and progress values, and a state string.
 */
using System;

namespace LMS.Models.OnPremServiceModels
{
    public class OnPremAttempt
    {
        public bool? CompletionStatus { get; set; }

        public Guid CourseId { get; set; }

        public DateTime CreationDate { get; set; }

        public Guid Id { get; set; }

        public string LoginName { get; set; }

        public DateTime ModificationDate { get; set; }

        public double? Points { get; set; }

        public double? Scale { get; set; }

        public double? Progress { get; set; }

        public double? AlternateProgress { get; set; }

        public bool? SuccessStatus { get; set; }

        public Guid ScormId { get; set; }

        public string State { get; set; }
    }
}
