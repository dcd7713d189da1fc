using System.Collections.Generic;

namespace Obrotro.CloudServices.AgentFoundation.Common.Models
{
    /// <summary>
    /// Class to hold event viewer operation result.
    /// </summary>
    public class EventViewerResult
    {
        /// <summary>
        /// Message for error this can have a message for successfull operation as well.
        /// </summary>
        public string OperationMessage { get; set; }

        /// <summary>
        /// Status of the operation, in case of any error
        /// </summary>
        public EventViewerOperationResult OperationResult { get; set; }

        /// <summary>
        /// Event List details.
        /// </summary>
        public List<EventViewerData> Value { get; set; }
    }
}
