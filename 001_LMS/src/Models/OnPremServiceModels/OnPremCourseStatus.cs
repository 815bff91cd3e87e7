/*
 * A user's status on one course, identified by course id and login name, that groups the learning
 * path, quiz and SCORM statuses with the registration.
 */
using System;
using System.Collections.Generic;

namespace LMS.Models.OnPremServiceModels
{
    public class OnPremCourseStatus
    {
        public List<OnPremLearningPathStatus> LearningPathStatuses { get; set; }

        public List<OnPremQuizStatuses> QuizStatuses { get; set; }

        public List<OnPremScormStatus> ScormStatuses { get; set; }

        public OnPremRegistration Registration { get; set; }

        public Guid CourseId { get; set; }

        public string LoginName { get; set; }
    }
}
