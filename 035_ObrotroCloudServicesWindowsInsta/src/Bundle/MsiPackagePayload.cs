/*
 * XML-serialized shape of an MsiPackage element, holding only its Id and InstallCondition
 * attributes.
 */
using System.Xml.Serialization;

namespace Obrotro.CloudServices.WindowsInstaller.Bundle
{
    [XmlRoot("MsiPackage")]
    public sealed class MsiPackagePayload
    {
        [XmlAttribute(AttributeName = "Id")]
        public string Id { get; set; }

        [XmlAttribute(AttributeName = "InstallCondition")]
        public string InstallCondition { get; set; }
    }
}
