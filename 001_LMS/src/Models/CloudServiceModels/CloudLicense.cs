/*
 * License data from the cloud service: app type, validity and an offline player flag.
 */
namespace LMS.Models.CloudServiceModels
{
    public class CloudLicense
    {
        public string AppType { get; set; }

        public bool Valid { get; set; }

        public bool OfflinePlayer { get; set; }
    }
}
