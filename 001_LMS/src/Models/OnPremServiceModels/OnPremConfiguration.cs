/*
 * Configuration subclass for on-premises SCORM packages that stores the navigation options as an
 * int, alongside a maximum attempt count and a SCORM id.
 */
using System;
using Garbetro.SCORM.Engine;

namespace LMS.Models.OnPremServiceModels
{
    public class OnPremConfiguration : Configuration
    {
        /// <summary>
        /// NavOptions is a cast view over the integer NavigationOptions property, so both always
        /// read the same stored value.
        /// </summary>
        public override NavigationOptions NavOptions
        {
            get { return (NavigationOptions)NavigationOptions; }
            set { NavigationOptions = (int)value; }
        }

        public int MaxAttempts { get; set; }
        public Guid ScormId { get; set; }
        public int NavigationOptions { get; set; }
    }
}
