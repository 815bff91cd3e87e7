/*
 * XML root wrapper whose element text carries the license activation value from the on-premises
 * service.
 */
using System.Xml.Serialization;

namespace LMS.Models.OnPremServiceModels
{
    /// <summary>
    /// XmlSerializer reads the response only if its root element name and namespace match these
    /// values.
    /// </summary>
    [XmlRoot(ElementName = "IsLicenseAcivated",
             Namespace = "http://schemas.microsoft.com/ado/2007/08/dataservices")]
    public class OnPremLicenseAcivated
    {
        [XmlText]
        public string Text { get; set; }
    }
}
