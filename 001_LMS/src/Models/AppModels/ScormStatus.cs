/*
 * Per-package summary holding the SCORM id, the attempt count and the last attempt.
 */
using LMS.DAL.Entities;

namespace LMS.Models.AppModels
{
    public class ScormStatus
    {
        public string ScormId { get; set; }

        public int AttemptCount { get; set; }

        public DbAttempt LastAttempt { get; set; }
    }

  

}
