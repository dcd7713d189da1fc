/*
 * Input filter for reading an edge server's event log: log name, level, how many days back,
 * source, task category, event id and message text. Every string is sanitized and capped at 8192
 * characters; the two integers carry `Sanitize` only, with no range check.
 */
using System.ComponentModel.DataAnnotations;
using Obrotro.CloudServices.ApiModels.Sanitize;
using Obrotro.CloudServices.ApiModels.Validation;

namespace Obrotro.CloudServices.AgentHub.Api.EventViewer
{
    public sealed class EdgeServerEventViewerModel
    {
        [Sanitize]
        [StringLength(8192)]
        public string LogName { get; set; }
        [Sanitize]
        [StringLength(8192)]
        public string Level { get; set; }
        /// <summary>
        /// `Days` has no range attribute, so zero or negative values pass validation here. The
        /// sample uses 5.
        /// </summary>
        [Sanitize]
        public int Days { get; set; }
        [Sanitize]
        [StringLength(8192)]
        public string Source { get; set; }
        [Sanitize]
        [StringLength(8192)]
        public string TaskCategory { get; set; }
        [Sanitize]
        public int EventId { get; set; }
        [Sanitize]
        [StringLength(8192)]
        public string Message { get; set; }
        internal static EdgeServerEventViewerModel Sample => new EdgeServerEventViewerModel
        {
            LogName = "Application",
            Level = "Error",
            Days = 5,
            Source = "AgentWatchDog",
            TaskCategory = "",
            EventId = 0,
            Message = ""
        };
    }
}
