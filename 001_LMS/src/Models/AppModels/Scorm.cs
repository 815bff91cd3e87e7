/*
 * App-side SCORM package: a DbScorm, built empty or from an existing one through the base
 * constructor, plus the user's SCORM status.
 */
using Garbetro.SCORM.Entities;
using LMS.DAL.Entities;

namespace LMS.Models.AppModels
{
    public class Scorm: DbScorm
    {
        public Scorm()
        {
        }

        public Scorm(DbScorm dbScorm): base(dbScorm)
        {
        }

        public IScormUserStatus ScormUserStatus
        {
            get; set;
        } 
    }

   

}
