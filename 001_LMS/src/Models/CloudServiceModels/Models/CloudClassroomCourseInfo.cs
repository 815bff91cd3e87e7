using System;
using System.Runtime.Serialization;

namespace LMS.Models.CloudServiceModels.Models
{
    /// <summary>
    /// Represents a information about the classroom course.
    /// </summary>
    public class CloudClassroomCourseInfo
    {
        /// <summary>
        /// Classroom course room json.
        /// </summary>
        [IgnoreDataMember]
        public string RoomJson { get; set; }

        /// <summary>
        /// Gets or sets the start date of the classroom course.
        /// </summary>
        public DateTime StartDate { get; set; }

        /// <summary>
        /// Gets or sets the end date of the classroom course.
        /// </summary>
        public DateTime EndDate { get; set; }

        /// <summary>
        /// Gets or sets the time zone of the classroom course.
        /// </summary>
        public string TimeZone { get; set; }

        /// <summary>
        /// Gets or sets the maximum attendees of the classroom course.
        /// </summary>
        public int? MaxAttendees { get; set; }
    }
}
