namespace Obrotro.CloudServices.AgentFoundation.Common.Models
{
    /// <summary>
    /// Class to hold command request resource of event viewer.
    /// </summary>
    public class EventViewerCommand
    {
        /// <summary>
        /// Type of operation to perform. Allowed values getvalue and setvalue.
        /// </summary>
        public EventViewerOperation Operation { get; set; }

        /// <summary>
        /// Log Name to fetch events, like System or Application.
        /// </summary>
        public string LogName { get; set; }

        /// <summary>
        /// Level to fetch reports. Allowed values are Information, Warning and Critical.
        /// </summary>
        public string Level { get; set; }

        /// <summary>
        /// Number of days from last few days to date
        /// </summary>
        public int Days { get; set; }

        /// <summary>
        /// Source Name.
        /// </summary>
        public string Source { get; set; }

        /// <summary>
        /// TaskCategory for specific Task Category.
        /// </summary>
        public string TaskCategory { get; set; }

        /// <summary>
        /// Request for specific event missed.
        /// </summary>
        public int EventId { get; set; }

        /// <summary>
        /// Message details to filter.
        /// </summary>
        public string Message { get; set; }
    }
}
