/*
 * Reads and writes event log entries as described by an EventViewerCommand and wraps each outcome
 * in an EventViewerResult marked Success or Error. Both methods fall back to EventViewerWrap when
 * no IEventViewer is passed, so another reader and writer can be supplied. Reading loads every
 * entry of the named log, filters it in memory by the command's fields and returns the matches
 * newest first. Writing hands the command straight to the IEventViewer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obrotro.CloudServices.AgentFoundation.Common.Models;

namespace Obrotro.CloudServices.AgentFoundation.Common.EventViewer
{
    public static class EventViewerHelper
    {
        /// <summary>
        /// Every failure, including invalid arguments, comes back as an Error result with the
        /// exception message rather than being thrown.
        /// </summary>
        public static EventViewerResult GetEventViewerEntries(EventViewerCommand command, IEventViewer eventViewer = null)
        {
            // The default is created before the try, so an exception while building it is the only
            // one not turned into a result.
            if (eventViewer == null)
                eventViewer = new EventViewerWrap();

            try
            {
                // A null command also ends as an Error result, because the null reference
                // exception from reading LogName is caught below.
                if (string.IsNullOrEmpty(command.LogName)) throw new ArgumentException("LogName is missing");
                // Days sets the age window; zero or a negative value would leave no past entry
                // young enough to match, so it is rejected up front.
                if (command.Days <= 0) throw new ArgumentException("Days should be greater than zero");

                List<EventViewerData> collection = eventViewer.GetEventLogEntryCollection(command.LogName);
                // An empty Source, TaskCategory or Level, or an EventId of 0, lets every entry
                // through that filter, and text matches ignore case. Age is measured in fractional
                // days against local time: with Days 1, an entry 30 hours old has TotalDays 1.25
                // and is dropped, while one 20 hours old (about 0.83) is kept.
                var logEntries = collection.Where(x => (DateTime.Now - x.DateAndTime).TotalDays < command.Days)
                                                                            .Where(x => x.Source.Equals(command.Source, StringComparison.InvariantCultureIgnoreCase) || string.IsNullOrEmpty(command.Source))
                                                                            .Where(x => x.EventId == command.EventId || command.EventId == 0)
                                                                            .Where(x => x.TaskCategory.Equals(command.TaskCategory, StringComparison.InvariantCultureIgnoreCase) || string.IsNullOrEmpty(command.TaskCategory))
                                                                            .Where(x => x.Level.Equals(command.Level, StringComparison.InvariantCultureIgnoreCase) || string.IsNullOrEmpty(command.Level))
                                                                            .Select(o => new EventViewerData
                                                                            {
                                                                                Source = o.Source,
                                                                                EventId = o.EventId,
                                                                                TaskCategory = o.TaskCategory,
                                                                                Level = o.Level.ToString(),
                                                                                Message = o.Message,
                                                                                DateAndTime = o.DateAndTime
                                                                            }
                                ).OrderByDescending(d => d.DateAndTime).ToList();

                // On success OperationMessage is the fixed word Success and Value holds the
                // filtered list, which can be empty.
                return new EventViewerResult
                {
                    OperationMessage = "Success",
                    OperationResult = EventViewerOperationResult.Success,
                    Value = logEntries
                };
            }
            catch (Exception ex)
            {
                // Value is null on failure, so callers must check OperationResult before using it.
                return new EventViewerResult
                {
                    OperationMessage = ex.Message,
                    OperationResult = EventViewerOperationResult.Error,
                    Value = null
                };
            }
        }

        /// <summary>
        /// Writes one entry through the IEventViewer and reports Success or Error the same way as
        /// the read path; only LogName is validated before the write.
        /// </summary>
        public static EventViewerResult SetEventViewerEntries(EventViewerCommand command, IEventViewer eventViewer = null)
        {
            if (eventViewer == null)
                eventViewer = new EventViewerWrap();

            try
            {
                if (string.IsNullOrEmpty(command.LogName)) throw new ArgumentException("LogName is missing");
                // Source is not checked here. Writing needs an event source registered on the
                // machine, and if that fails the error becomes the Error message.
                eventViewer.SetEventLogEntry(command);

                // A write returns no entries, so Value stays null even on success.
                return new EventViewerResult
                {
                    OperationMessage = "Success",
                    OperationResult = EventViewerOperationResult.Success,
                    Value = null
                };
            }
            catch (Exception ex)
            {
                return new EventViewerResult
                {
                    OperationMessage = ex.Message,
                    OperationResult = EventViewerOperationResult.Error,
                    Value = null
                };
            }
        }
    }
}
