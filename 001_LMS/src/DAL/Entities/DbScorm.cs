/*
 * Row of the Scorms table for one package of a course, linked by CourseId to a Courses row and by
 * LastAttemptId to the attempt set through UpdateScormLastAttempt.
 */
using LMS.Models.AppModels;
using SQLite;

namespace LMS.DAL.Entities
{
    [Table("Scorms")]
    public class DbScorm
    {
        public DbScorm()
        {

        }
        /// <summary>
        /// Copies Id too; the repository inserts such copies as new rows.
        /// </summary>
        public DbScorm(DbScorm dbScorm)
        {
            Id = dbScorm.Id;
            Title = dbScorm.Title;
            Description = dbScorm.Description;
            Configuration = dbScorm.Configuration;
            Path = dbScorm.Path;
            HandlerUrl = dbScorm.HandlerUrl;
            AttemptCount= dbScorm.AttemptCount;
            LastAttemptId = dbScorm.LastAttemptId;
            CourseId =dbScorm.CourseId;
            ScormId = dbScorm.ScormId;
            Version = dbScorm.Version;
        }
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        public string Title { get; set; }

        public string Description { get; set; }

        public int Version { get; set; }

        public string Configuration { get; set; }

        public string Path { get; set; }

        public string HandlerUrl { get; set; }

        public int AttemptCount { get; set; }

        /// <summary>
        /// Null means no attempt yet, so GetLastAttempt returns null; RemoveCourse deletes only the
        /// attempt this points to.
        /// </summary>
        public int? LastAttemptId { get; set; }

        public int CourseId { get; set; }
        public string ScormId { get; set; }
    }
}
