/*
 * XML-serialized shape of a Registration element, holding only its Id and Tag attributes.
 */
using System.Xml.Serialization;

namespace Obrotro.CloudServices.WindowsInstaller.Bundle
{
    [XmlRoot("Registration")]
    public sealed class RegistrationPayload
    {
        [XmlAttribute(AttributeName = "Id")]
        public string Id { get; set; }

        [XmlAttribute(AttributeName = "Tag")]
        public string Tag { get; set; }
    }
}
