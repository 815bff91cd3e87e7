using System;

namespace LMS.Models.CloudServiceModels.Models
{
    /// <summary>
    /// Represents a information about the Sharepoint Web.
    /// </summary>
    public class CloudSharepointWeb
    {
        /// <summary>
        /// Gets or sets a id of site.
        /// </summary>
        public Guid SiteId { get; set; }


        /// <summary>
        /// Gets or sets a id of web.
        /// </summary>
        public Guid Id { get; set; }


        /// <summary>
        /// Gets or sets the url of the sharepoint.
        /// </summary>
        public string Url { get; set; }
    }
}
