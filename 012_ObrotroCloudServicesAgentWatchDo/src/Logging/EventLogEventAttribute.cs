using System;
using System.Diagnostics.Tracing;

namespace Obrotro.CloudServices.AgentWatchDog.Logging
{
    /// <summary>
    /// This class represents the attributes identifying event logs
    /// </summary>
    public class EventLogEventAttribute : Attribute
    {
        /// <summary>
        /// Gets or sets Category of the event log
        /// </summary>
        public uint CategoryId { get; set; }

        /// <summary>
        /// Gets or sets Identification of the event log
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Gets or sets Event level of the event log
        /// </summary>
        public EventLevel Level { get; set; }

        /// <summary>
        /// Gets or sets resource file name for the event log
        /// </summary>
        public string ResourceName { get; set; }
    }
}
