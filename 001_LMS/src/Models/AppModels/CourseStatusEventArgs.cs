/*
 * Event arguments that carry a course status value to subscribers.
 */
using System;
using LMS.Models.Enums;

namespace LMS.Models.AppModels
{
    public class CourseStatusEventArgs : EventArgs
    {
        public CourseStatusEnum Status { get; set; }
    }
}
