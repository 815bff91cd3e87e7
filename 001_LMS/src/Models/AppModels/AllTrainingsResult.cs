/*
 * Result of loading all trainings: the courses, plus a string-keyed map to string lists for
 * training plans.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace LMS.Models.AppModels
{
    public class AllTrainingsResult
    {
        public IEnumerable<Course> AllCourses { get; set; }
        /// <summary>
        /// These suppressions permit a settable, mutable dictionary property.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays"),
         SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly")]
        public Dictionary<string, IEnumerable<string>> TrainingPlansMapping { get; set; }
    }
}
