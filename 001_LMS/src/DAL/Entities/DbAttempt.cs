/*
 * Row of the ScormAttempts table for one run of a SCORM package, also usable through
 * IScormAttempt. UpdateAttempt overwrites its state and result fields, stamps ModifiedAt in UTC
 * and clears IsSyncronized, which SetSynchronizeAttempt sets again.
 */
using Garbetro.SCORM.Entities;
using System;
using SQLite;

namespace LMS.DAL.Entities
{
    [Table("ScormAttempts")]
    public class DbAttempt : IScormAttempt
    {
        /// <summary>
        /// Key that DbScorm.LastAttemptId refers to.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        public bool? CompletionStatus { get; set; }

        public bool? SuccessStatus { get; set; }

        public int? Points { get; set; }

        public float? Scale { get; set; }

        public float? Progress { get; set; }

        public float? AlternateProgress { get; set; }

        public int Version { get; set; }

        public DateTime CreatedAt { get; set; }

        public DateTime ModifiedAt { get; set; }

        public string State { get; set; }

        public int ScormId { get; set; }

        public int AccountId { get; set; }

        public bool IsSyncronized { get; set; }

        public string WebServiceAttemptId { get; set; }

        public string WebServiceCourseId { get; set; }

        public string WebServiceScormId { get; set; }

        public Guid WebServiceEnrollmentId { get; set; }
    }
}
