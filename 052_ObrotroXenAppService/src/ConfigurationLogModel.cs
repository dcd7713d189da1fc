/*
 * Queries the configuration log through ConfigLogReport.Generate and turns each TADMINEVENT row,
 * with its related property and reference child rows, into an XAConfigurationLogEntry. Missing
 * time bounds widen to DateTime.MinValue and DateTime.MaxValue. Every error string the report
 * returns becomes a Handler error tagged with the connection string. Rows without an admin task
 * type describe events on the log itself and get localized text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obrotro.XenApp.Commands;
using Obrotro.IMA;
using Obrotro.IMA.Interop;
using System.Data;

namespace Obrotro.XenApp.Service
{
    internal class ConfigurationLogModel : TraceModel<XAConfigurationLogEntry>
    {
        public ConfigurationLogModel(string msg)
            : base(msg)
        {
        }

        public GetConfigurationLogResults GetConfigurationLogResults
        {
            get
            {
                return new GetConfigurationLogResults()
                {
                    Entries = Items.ToArray(),
                    ErrorItems = Handler.Errors
                };
            }
        }

        /// <summary>
        /// Rows are added before errors are recorded, so partial results and errors can come back
        /// together.
        /// </summary>
        internal void GetConfigurationLog(GetConfigurationLogParams input)
        {
            int? itemType = null;
            if (input.ItemType!= null)
            {
                // The item type goes to the report as an int, and stays null when none was given.
                itemType = (int)input.ItemType;
            }
            IList<string> errors;

            DataSet changeLog = ImaInterop.ConfigLogReport.Generate(
                input.ConnectionString, 
                input.TimePeriodFrom ?? DateTime.MinValue,
                input.TimePeriodTo ?? DateTime.MaxValue,
                itemType,
                input.ItemName,
                input.AccountName,
                out errors);

            foreach (DataRow row in changeLog.Tables["TADMINEVENT"].Rows)
            {
                Add(ToConfigurationLogEntry(row));
            }

            foreach (string error in errors)
            {
                Handler.AddError(error, "GetConfigLogReport", IMAResult.Failure, input.ConnectionString);
            }
        }

        /// <summary>
        /// Columns are read by direct casts, so a DBNull in KEY, date-time or logon-username raises
        /// InvalidCastException.
        /// </summary>
        private static XAConfigurationLogEntry ToConfigurationLogEntry(DataRow entry)
        {
            XAConfigurationLogEntry result = new XAConfigurationLogEntry();
            result.EntryId = ((string)entry["KEY"]);
            result.Date = (DateTime)entry["date-time"];
            result.Account = (string)entry["logon-username"];

            // A non-null admin-tasktype marks an ordinary administrative change. Otherwise
            // logevent says whether the log itself was created or cleared.
            if (!(entry["admin-tasktype"] is System.DBNull))
            {
                result.TaskType = (LogTaskType)entry["admin-tasktype"];
                result.ItemType = (LogItemType)((int)entry["objecttype"]);
                result.ItemName = (string)entry["objectname"];
            }
            else
            {
                switch ((LogEventType)entry["logevent"])
                {
                    case LogEventType.Created:
                        result.TaskType = LogTaskType.Created;
                        result.Description = LocalizedStrings.ConfigurationLogCreated;
                        break;
                    case LogEventType.Cleared:
                        result.TaskType = LogTaskType.Cleared;
                        result.Description = LocalizedStrings.ConfigurationLogCleared;
                        break;
                    // Unrecognized events get task type None and an empty description.
                    default:
                        result.Description = "";
                        result.TaskType = LogTaskType.None;
                        break;
                }
                result.ItemType = (LogItemType)((int)entry["objecttype"]);
                result.ItemName = LocalizedStrings.ConfigurationLog;
                result.Details = new LogPropertyDetail[0];
            }

            // Walks three levels of child relations: property header, then property detail, then
            // the detail's sub values.
            List<LogProperty> allproperties = new List<LogProperty>();
            foreach (DataRow prop in entry.GetChildRows("PropertiesKey"))
            {
                List<LogPropertyDetail> details = new List<LogPropertyDetail>();
                foreach (DataRow sub in prop.GetChildRows("PropsHeaderToDetail"))
                {
                    List<string> names = new List<string>();
                    foreach (DataRow name in sub.GetChildRows("PropsDetailToSub"))
                    {
                        names.Add((string)name["SUBVAL"]);
                    }

                    string oldValue = null;
                    string newValue = null;
                    // For Modified, the first sub value becomes the new value and the last becomes
                    // the old one. Example: ["B","A"] gives new "B" and old "A"; a single value
                    // "B" gives "B" for both. Created fills only the new value, Removed only the
                    // old one, and any other task type leaves both null.
                    if (result.TaskType != null)
                    {
                        switch(result.TaskType.Value)
                        {
                            case LogTaskType.Modified:
                                newValue = names.FirstOrDefault();
                                oldValue = names.LastOrDefault();
                                break;
                            case LogTaskType.Created:
                                newValue = names.FirstOrDefault();
                                break;
                            case LogTaskType.Removed:
                                oldValue = names.FirstOrDefault();
                                break;
                        }
                    }
                    details.Add(new LogPropertyDetail()
                    {
                        PropertyName = (string)sub["PNAME"],
                        OldValue = oldValue,
                        NewValue = newValue
                    });
                }
                allproperties.Add(new LogProperty()
                {
                    Description = (string)prop["PROPSHDRDESC"],
                    Details = details.ToArray()
                });
            }

            // Only the first property header is used. Its description replaces any localized one
            // set above, and its details replace the empty array. Later headers are built but not
            // kept.
            if (allproperties.Count > 0)
            {
                LogProperty p = allproperties[0];
                result.Description = p.Description;
                result.Details = p.Details.ToArray();
            }

            // Each reference group lists added and removed names under its OTYPE; a group with
            // neither list is left out.
            List<LogReference> references = new List<LogReference>();
            foreach (DataRow group in entry.GetChildRows("RefsKey"))
            {
                List<string> added = new List<string>();
                foreach (DataRow add in group.GetChildRows("RefsHeaderToAdded"))
                {
                    added.Add((string)add["REFNAME"]);
                }
                List<string> removed = new List<string>();
                foreach (DataRow remove in group.GetChildRows("RefsHeaderToRemoved"))
                {
                    removed.Add((string)remove["REFNAME"]);
                }
                if (added.Count > 0 || removed.Count > 0) // Passes the Assumption that both can't be empty at same time.
                {
                    references.Add(new LogReference()
                    {
                        ReferenceType = (string)group["OTYPE"],
                        Added = added.ToArray(),
                        Removed = removed.ToArray()
                    });
                }
            }
            result.References = references.ToArray();
            return result;
        }
    }

    /// <summary>
    /// Holds one property header's description and details while an entry is being built.
    /// </summary>
    internal class LogProperty
    {
        public string Description
        {
            get;
            set;
        }
        public LogPropertyDetail[] Details
        {
            get;
            set;
        }
    }
}
