/*
 * Link row of TrainingPlanCourses that pairs a training plan row with one course row, both
 * identified by Courses table ids.
 */
using SQLite;

namespace LMS.DAL.Entities
{
    [Table("TrainingPlanCourses")]
    public class DbTrainingPlanCourse
    {
        public DbTrainingPlanCourse()
        {

        }
        /// <summary>
        /// Omits Id, so an inserted copy always becomes a new row with its own key.
        /// </summary>
        public DbTrainingPlanCourse(DbTrainingPlanCourse course)
        {
            CourseId = course.CourseId;
            Order = course.Order;
            HasPrerequisite = course.HasPrerequisite;
            TrainingPlanId = course.TrainingPlanId;
        }
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        public int TrainingPlanId { get; set; }

        public int CourseId { get; set; }

        public int Order { get; set; }

        public bool HasPrerequisite { get; set; }
    }
}
