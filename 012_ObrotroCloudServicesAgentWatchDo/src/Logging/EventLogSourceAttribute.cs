using System;

namespace Obrotro.CloudServices.AgentWatchDog.Logging
{
    /// <summary>
    /// This class represents an attribute identifying the source of event logs
    /// </summary>
    public class EventLogSourceAttribute : Attribute
    {
        /// <summary>
        /// Gets or sets the Facility
        /// </summary>
        public string Facility { get; set; }

        /// <summary>
        /// Gets or sets the Source
        /// </summary>
        public string Source { get; set; }
    }
}
