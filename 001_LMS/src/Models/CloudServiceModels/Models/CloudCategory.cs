using System;

namespace LMS.Models.CloudServiceModels.Models
{
    /// <summary>
    /// Represents information about a category.
    /// </summary>
    public class CloudCategory
    {
        /// <summary>
        /// Gets or sets the category identifier.
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// Gets or sets the category name.
        /// </summary>
        public string Name { get; set; }
    }
}
