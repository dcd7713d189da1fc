/*
 * Describes one performance counter by category, instance, name, unit and maximum, and builds its
 * counter path, which is kept out of XML serialization.
 */
using System.Xml.Serialization;

namespace Obrotro.CloudServices.AgentSystem.Tools.HealthData.Models.PerformanceCounter
{
    public sealed class PerformanceCounter
    {
        public string Category { get; set; }
        public string CounterName { get; set; }
        public string CounterInstance { get; set; }
        public string UnitName { get; set; }
        public float MaxValue { get; set; }

        [XmlIgnore]
        public string CounterPath => $"\\{Category}{(CounterInstance != null ? $"({CounterInstance})" : "")}\\{CounterName}";

        public PerformanceCounter()
        {
        }
    }
}
