/*
 * Pairs an identifier with a domain string for a cloud service.
 */
namespace LMS.Models.CloudServiceModels
{
    public class CloudServiceUrl
    {
        public string Id { get; set; }
        public string Domain { get; set; }
    }
}
