/*
 * Implements IEventViewer over System.Diagnostics.EventLog. One method reads a whole log and maps
 * each entry to EventViewerData; the other writes a single entry built from an EventViewerCommand.
 * The Level text produced on read is the EntryType name, the same names the write path accepts
 * regardless of case.
 */
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;

using Obrotro.CloudServices.AgentFoundation.Common.Models;

namespace Obrotro.CloudServices.AgentFoundation.Common.EventViewer
{
    public sealed class EventViewerWrap : IEventViewer
    {
        /// <summary>
        /// Loads every entry of the log into memory in one pass; all filtering is left to the
        /// caller.
        /// </summary>
        public List<EventViewerData> GetEventLogEntryCollection(string logName)
        {
            var eventLog = new EventLog(logName);
            // EventId is taken from InstanceId and Level from the EntryType name, such as Error or
            // Warning.
            var collection = eventLog.Entries.Cast<EventLogEntry>().Select(
                                                            o => new EventViewerData
                                                            {
                                                                Source = o.Source,
                                                                EventId = o.InstanceId,
                                                                TaskCategory = o.Category,
                                                                Level = o.EntryType.ToString(),
                                                                Message = o.Message,
                                                                DateAndTime = o.TimeGenerated
                                                            }
                                                        ).ToList();

            return collection;
        }

        public void SetEventLogEntry(EventViewerCommand command)
        {
            var eventLog = new EventLog(command.LogName)
            {
                Source = command.Source
            };
            var logLevel = EventLogEntryType.Information;
            // Matching is case-insensitive through ToLower, and any unrecognised text, such as
            // Critical, falls to the default and is written as Information.
            switch (command.Level.ToLower())
            {
                case "error":
                    logLevel = EventLogEntryType.Error;
                    break;
                case "warning":
                    logLevel = EventLogEntryType.Warning;
                    break;
                case "information":
                    logLevel = EventLogEntryType.Information;
                    break;
                case "successaudit":
                    logLevel = EventLogEntryType.SuccessAudit;
                    break;
                case "failureaudit":
                    logLevel = EventLogEntryType.FailureAudit;
                    break;
                default:
                    logLevel = EventLogEntryType.Information;
                    break;
            }
            // WriteEntry accepts event ids only from 0 to 65535 and throws ArgumentException
            // otherwise, which the helper turns into an Error result.
            eventLog.WriteEntry(command.Message, logLevel, command.EventId);
        }
    }
}
