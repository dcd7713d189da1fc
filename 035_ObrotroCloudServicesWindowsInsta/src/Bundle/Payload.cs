/*
 * Describes one bundle payload through its XML attributes and reaches its bytes through an
 * internal reader, which must be assigned before GetStream or GetDatabase is called.
 */
using System.IO;
using System.Xml.Serialization;
using Microsoft.Deployment.WindowsInstaller.Linq;

namespace Obrotro.CloudServices.WindowsInstaller.Bundle
{
    public sealed class Payload
    {
        [XmlAttribute] public string Id { get; set; }

        [XmlAttribute] public string FilePath { get; set; }

        [XmlAttribute] public uint FileSize { get; set; }

        [XmlAttribute] public string SourcePath { get; set; }

        /// <summary>
        /// This property has no XmlAttribute marker, so XmlSerializer maps it to a child element
        /// rather than an attribute.
        /// </summary>
        public string InstallCondition { get; set; }

        internal BundleReader Reader;

        public Stream GetStream()
        {
            return Reader.GetStream(SourcePath);
        }

        public QDatabase GetDatabase()
        {
            // Opens the payload as a read-only MSI database by way of a temp-file copy, and
            // disposing the result deletes that copy.
            return new TempDatabase(GetStream(), Reader?.LogContext);
        }
    }
}
