using LMS.Models.Enums;
using System;
using SQLite;

namespace LMS.DAL.Entities
{
    public class Account
    {
        /// <summary>
        /// Unique account identifier
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        /// <summary>
        /// User's login
        /// </summary>
        public string Login { get; set; }
        /// <summary>
        /// User login (first name, last name) using which user can log in
        /// </summary>
        public string UserLoginName { get; set; }
        /// <summary>
        /// User's password
        /// </summary>
        public string Password { get; set; }
        /// <summary>
        /// Web Service url path (in case we use embed web service type)
        /// </summary>
        public string Path { get; set; }
        /// <summary>
        /// Account picture
        /// </summary>
        public string Photo { get; set; }
        /// <summary>
        /// User's name
        /// </summary>
        public string UserName { get; set; }
        /// <summary>
        /// Indicates whether account is active or no
        /// </summary>
        public bool IsActive { get; set; }
        /// <summary>
        /// Configured domain
        /// </summary>
        public string Domain { get; set; }
        /// <summary>
        /// Web service url
        /// </summary>
        public string BaseUrl { get; set; }
        /// <summary>
        /// Indicating whether we should open course in browser or inside the app
        /// </summary>
        public bool OpenCourseInApp { get; set; }
        /// <summary>
        /// Indicates whether eLMS Cloud license is active for current web service type
        /// </summary>
        public bool IsLicenseAcivated { get; set; }


        public WebServiceTypeEnum WebServiceType { get; set; }

        public DateTime LoginTime { get; set; }
    }
}
