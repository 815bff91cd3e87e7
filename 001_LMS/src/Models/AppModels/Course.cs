using System.Collections.Generic;
using LMS.DAL.Entities;
using LMS.Helpers;
using LMS.Interfaces;
using LMS.Models.Enums;

namespace LMS.Models.AppModels
{
    /// <summary>
    /// This class wraps different course entities like courses, learning plans and training plans
    /// and contains some additional properties
    /// </summary>
    public class Course: DbCourse, IDownloadableEntity
    {
        public Course()
        {
        }

        public Course(DbCourse dbCourse): base(dbCourse)
        {
            DownloadStatus = CourseDownloadStatusEnum.Downloaded;
        }

        public CourseDownloadStatusEnum DownloadStatus { get; set; }

        public List<Scorm> Scorms { get; set; }

        public bool IsScormCourse
        {
            get { return !Scorms.IsNullOrEmpty(); }
        }
    }
}
