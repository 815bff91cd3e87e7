/*
 * Current user's profile deserialised from XML: image URL, login name and name, with the root
 * element name and namespace fixed by XmlRoot.
 */
using System.Xml.Serialization;

namespace LMS.Models.OnPremServiceModels
{
    [XmlRoot(ElementName = "GetCurrentUserProfle", Namespace = "http://schemas.microsoft.com/ado/2007/08/dataservices")]
    public class OnPremUserProfile
    {
        public string ImageUrl { get; set; }

        public string LoginName { get; set; }

        public string Name { get; set; }
    }
}
