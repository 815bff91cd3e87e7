/*
 * A user's status on one curriculum, mirroring OnPremCurriculum: statuses for the courses and
 * prerequisite courses, plus nested statuses for prerequisite curricula.
 */
using System;
using System.Collections.Generic;

namespace LMS.Models.OnPremServiceModels
{
    public class OnPremCurriculumStatus
    {
        public List<OnPremCourseStatus> CoursePrerequisiteStatuses { get; set; }

        public List<OnPremCurriculumStatus> CurriculumPrerequisiteStatuses { get; set; }

        public List<OnPremCourseStatus> CourseStatuses { get; set; }

        public OnPremCurriculum Curriculum { get; set; }

        public Guid CurriculumId { get; set; }

        public string LoginName { get; set; }
    }
}
