/*
 * Event arguments that carry a course download status to subscribers.
 */
using System;
using LMS.Models.Enums;

namespace LMS.Models.AppModels
{
    public class DownloadStatusEventArgs : EventArgs
    {
        public CourseDownloadStatusEnum Status { get; set; }
    }
}
