namespace LMS.Models.CloudServiceModels.Models
{
    public class CloudApp
    {
        /// <summary>
        /// Gets or sets the application type.
        /// </summary>
        public AppType AppType { get; set; }

        /// <summary>
        /// Gets or sets the application version.
        /// </summary>
        public string Version { get; set; }
    }
}
