using System;

namespace Obrotro.CloudServices.AgentFoundation.Common.Models
{
    /// <summary>
    /// Class to hold an event.
    /// </summary>
    public class EventViewerData
    {
        /// <summary>
        /// Levels, use for Critical, Warnings, Information, etc.
        /// </summary>
        public string Level { get; set; }

        /// <summary>
        /// Date and time of the event occurrance.
        /// </summary>
        public DateTime DateAndTime { get; set; }

        /// <summary>
        /// The source category. 
        /// </summary>
        public string Source { get; set; }

        /// <summary>
        /// Event Id number.
        /// </summary>
        public long EventId { get; set; }

        /// <summary>
        /// The task category that this event type belongs to.
        /// </summary>
        public string TaskCategory { get; set; }

        /// <summary>
        /// Message of the event.
        /// </summary>
        public string Message { get; set; }
    }
}
