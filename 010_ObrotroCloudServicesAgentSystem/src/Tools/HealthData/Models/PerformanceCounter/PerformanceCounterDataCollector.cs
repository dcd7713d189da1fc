/*
 * Holds the settings of one performance counter data collector and serializes part of them into
 * collector XML. Only LogFileFormat, SampleInterval and one Counter element per entry of Counters
 * are written; the XmlIgnore properties are read directly by callers. SampleInterval is a view
 * over Interval, so setting either changes both. DataRows holds rows read back from the
 * collector's log.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;

namespace Obrotro.CloudServices.AgentSystem.Tools.HealthData.Models.PerformanceCounter
{
    [XmlRoot("PerformanceCounterDataCollector")]
    public class PerformanceCounterDataCollector
    {
        [XmlIgnore]
        public string MetricDataType { get; set; }

        [XmlIgnore]
        public string Name { get; set; }

        [XmlIgnore]
        public string Category { get; set; }

        [XmlIgnore]
        public List<PerformanceCounter> Counters { get; set; }

        [XmlIgnore]
        public System.TimeSpan Interval { get; set; }

        [XmlIgnore]
        public int MaxLogSizeInMb { get; set; }

        [XmlIgnore]
        public string CsvLogFile { get; set; }

        [XmlIgnore]
        public List<PerformanceCounterDataRow> DataRows { get; set; }

        #region Public properties

        [XmlElement("LogFileFormat")]
        public int LogFileFormat { get; set; }

        [XmlElement("SampleInterval")]
        public int SampleIntervalInSeconds
        {
            // The cast truncates fractional seconds, so an Interval of 90.5 seconds is written as
            // 90.
            get { return (int)Interval.TotalSeconds; }
            set { Interval = System.TimeSpan.FromSeconds(value); }
        }

        /// <summary>
        /// Computed from Counters on every read, so Counters must be non-null when serializing;
        /// each path becomes its own Counter element.
        /// </summary>
        [XmlElement("Counter")]
        public List<string> CounterPaths => Counters.Select(c => c.CounterPath).ToList();

        #endregion

        public string ToDataCollectorXmlString()
        {
            // Empty namespaces suppress the xmlns:xsi and xmlns:xsd attributes, and the settings
            // drop the XML declaration and indentation, giving a bare single-line element.
            var emptyNamespaces = new XmlSerializerNamespaces(new[] { XmlQualifiedName.Empty });
            var serializer = new XmlSerializer(this.GetType());
            var settings = new XmlWriterSettings
            {
                Indent = false,
                OmitXmlDeclaration = true
            };
            using (var textWriter = new StringWriter())
            {
                using (var xmlWriter = XmlWriter.Create(textWriter, settings))
                {
                    serializer.Serialize(xmlWriter, this, emptyNamespaces);
                    return textWriter.ToString();
                }
            }
        }
    }
}
