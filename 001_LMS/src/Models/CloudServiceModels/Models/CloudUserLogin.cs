namespace LMS.Models.CloudServiceModels.Models
{
    /// <summary>
    /// Represents the information about user login.
    /// </summary>
    public class CloudUserLogin
    {
        /// <summary>
        /// Gets or sets the user identifier.
        /// </summary>
        public int UserId { get; set; }

        /// <summary>
        /// Gets or sets the user login identifier.
        /// </summary>
        public string Identity { get; set; }

        /// <summary>
        /// Gets or sets the type of user login.
        /// </summary>
        public string ProviderType { get; set; }

        /// <summary>
        /// Gets or sets the user.
        /// </summary>
        public virtual CloudUser User { get; set; }
    }
}
