/*
 * Builds the configuration log report for a time range. Generate connects to the log database,
 * reads the log's own events and then the merged admin tasks, and adds each record as an entry row
 * through AddEntry; task entries also get a description header, and each of their reference lists
 * gets a header through AddReference. Filters come from the instance fields m_UserName, m_ObjType
 * and m_ObjName. CreateReportDataSet builds all tables first, and its relations require each
 * parent row to be added before its children. A failure to connect or read the schema returns the
 * report empty; later read failures are logged through LogDBError and the report goes on without
 * those rows.
 */
using System;
using System.Collections;
using System.Data;
using System.Globalization;

namespace Obrotro.Common.Commands
{
    /// <summary>
    /// Reads the configuration log through LogDBConnection into the report DataSet that
    /// ConfigLogReportModel turns into cmdlet output: one TADMINEVENT row per entry, with its
    /// property headers (relation PropertiesKey) and reference lists (relation RefsKey).
    /// </summary>
    internal partial class ConfigurationLogging
    {
        public DataSet Generate(string connectionString, DateTime from, DateTime to)
        {
            // Made before connecting, so every return, including the early failure ones, hands
            // back a report with all tables and relations in place.
            DataSet report = CreateReportDataSet();

            LogDBConnection.Init();
            using (LogDBConnection db = new LogDBConnection())
            {
                // A failed connect returns the empty report without calling disconnFromLDB, while
                // the schema failure below disconnects first.
                if (db.connectToLDB(connectionString) != LogDBConnection.ConfigLogError.success)
                {
                    LogDBError();
                    return report;
                }

                SchemaInfoRec schemaInfo = new SchemaInfoRec();
                if (db.GetSchemaInfo(ref schemaInfo) != LogDBConnection.ConfigLogError.success)
                {
                    LogDBError();
                    db.disconnFromLDB();
                    return report;
                }

                // The log's own events (created, cleared) belong to no item, so they are read only
                // when the report is not narrowed to an item.
                if ((m_ObjType == LogObjectType.NONE || m_ObjType == LogObjectType.CONFIGLOG) && string.IsNullOrEmpty(m_ObjName))
                {
                    SortedList events = new SortedList();
                    // Asks for Created and Cleared events in the range, for m_UserName. On failure
                    // the error is logged and the loop below still runs over whatever events
                    // holds.
                    if (db.FilterLogEntry(from, to, m_UserName, (long)LogEventType.Created, (long)LogEventType.Cleared,
                        (long)LogEventType.None, (long)LogEventType.None, ref events) != LogDBConnection.ConfigLogError.success)
                    {
                        LogDBError();
                    }
                    // SortedList enumerates by key, so rows go in sorted by their string key. A
                    // key already in TADMINEVENT makes Rows.Add throw, because the relations keep
                    // KEY unique.
                    foreach (DictionaryEntry e in events)
                    {
                        AddEntry(report, (string)e.Key, (AdminEventDetail)e.Value, false);
                    }
                }

                SortedList tasks = new SortedList();
                // A failed read is logged, and the loop adds only the tasks the list already
                // holds, so the report may be partial.
                if (db.FilterLogObjectMerged(from, to, m_UserName, (int)m_ObjType, m_ObjName, ref tasks) != LogDBConnection.ConfigLogError.success)
                {
                    LogDBError();
                }
                foreach (DictionaryEntry e in tasks)
                {
                    AdminEventDetail task = (AdminEventDetail)e.Value;
                    AddEntry(report, (string)e.Key, task, true);

                    // A fresh list for each task keeps one task's references from being filed
                    // under another task's key.
                    SortedList references = new SortedList();
                    if (db.GetReferencesByIDs(task.LogEntry_RecordID, task.Object_RecordId, task.SiteId, ref references) != LogDBConnection.ConfigLogError.success)
                    {
                        LogDBError();
                        // Skips only this task's references; its entry row is already added, and
                        // the next task is still read.
                        continue;
                    }
                    foreach (ReferenceDetail reference in references.Values)
                    {
                        AddReference(report, (string)e.Key, reference);
                    }
                }

                db.disconnFromLDB();
            }

            return report;
        }

        private void LogDBError()
        {
            string message = ProgramResources.GetString("ErrorUnexpectedError");
            // Appends the last database exception's message on its own line when LogDBConnection
            // holds one.
            if (LogDBConnection.lastEx != null)
            {
                message += "\n" + LogDBConnection.lastEx.Message;
            }
            LogError(message);
        }

        private static void AddEntry(DataSet report, string key, AdminEventDetail detail, bool adminTask)
        {
            DataRow row = report.Tables["TADMINEVENT"].NewRow();
            row["KEY"] = key;
            row["date-time"] = detail.Date_Time;
            row["logon-username"] = detail.LogOnUserName;
            row["logevent"] = detail.LogEvent;
            // Only admin tasks carry a task type and item. Log events get the CONFIGLOG item type
            // and leave admin-tasktype and objectname as DBNull.
            if (adminTask)
            {
                row["admin-tasktype"] = detail.Admin_TaskType;
                row["objecttype"] = detail.Object_Type;
                row["objectname"] = detail.Object_Name;
            }
            else
            {
                row["objecttype"] = (int)LogObjectType.CONFIGLOG;
            }
            // The entry row must be in before its PROPSHEADER row, because the PropertiesKey
            // relation checks the header's KEY against TADMINEVENT.
            report.Tables["TADMINEVENT"].Rows.Add(row);

            if (adminTask)
            {
                // The task's text is its format resource with the item's type and name put in.
                ResourceIDHandler resources = new ResourceIDHandler();
                resources.txtObjectType = GetResFromLOTEnum((LogObjectType)detail.Object_Type);
                resources.txtObjectName = detail.Object_Name;
                // When the format resource gives null, the text falls back to the task type, item
                // type text and name, joined by spaces. A task type with no LogAdminTaskType
                // member prints as its number.
                string description = resources.getFormatResString(detail.Admin_Task_FormatResId)
                    ?? string.Format(CultureInfo.CurrentCulture, "{0} {1} {2}", (LogAdminTaskType)detail.Admin_TaskType, resources.txtObjectType, detail.Object_Name);

                DataTable headers = report.Tables["PROPSHEADER"];
                // The header id is the row count before the add, so ids run 0, 1, 2 across the
                // whole report. The values go in column order: KEY, PROPSHDRID, PROPSHDRDESC.
                headers.Rows.Add(key, headers.Rows.Count, description);
            }
        }

        private static void AddReference(DataSet report, string key, ReferenceDetail reference)
        {
            DataTable headers = report.Tables["REFSHEADER"];
            // Counted like the property headers: the report's first reference header gets REFID 0,
            // the next gets 1, and so on.
            int id = headers.Rows.Count;
            headers.Rows.Add(key, id, GetResFromLOTEnum((LogObjectType)reference.RefList_ObjectType));
            // An empty name list adds no row, so a header may have no added or no removed child.
            if (!string.IsNullOrEmpty(reference.RefList_NamesAdded))
            {
                report.Tables["REFSADDED"].Rows.Add(id, reference.RefList_NamesAdded);
            }
            if (!string.IsNullOrEmpty(reference.RefList_NamesRemoved))
            {
                report.Tables["REFSREMOVED"].Rows.Add(id, reference.RefList_NamesRemoved);
            }
        }

        /// <summary>
        /// The tables and relations that ConfigLogReportModel reads.
        /// </summary>
        private static DataSet CreateReportDataSet()
        {
            DataSet report = new DataSet(RootElementName);

            DataTable entries = report.Tables.Add("TADMINEVENT");
            entries.Columns.Add("KEY", typeof(string));
            entries.Columns.Add("date-time", typeof(DateTime));
            entries.Columns.Add("logon-username", typeof(string));
            entries.Columns.Add("logevent", typeof(int));
            entries.Columns.Add("admin-tasktype", typeof(int));
            entries.Columns.Add("objecttype", typeof(int));
            entries.Columns.Add("objectname", typeof(string));

            // Columns follow AddTable's order, parent key first, which the positional Rows.Add
            // calls in AddEntry and AddReference rely on.
            DataTable propertyHeaders = AddTable(report, "PROPSHEADER", "KEY", typeof(string), "PROPSHDRID", "PROPSHDRDESC");
            DataTable properties = AddTable(report, "PROPSDETAIL", "PROPSHDRID", typeof(int), "PROPID", "PNAME");
            DataTable propertyValues = AddTable(report, "PROPSSUB", "PROPID", typeof(int), null, "SUBVAL");
            DataTable referenceHeaders = AddTable(report, "REFSHEADER", "KEY", typeof(string), "REFID", "OTYPE");
            DataTable referencesAdded = AddTable(report, "REFSADDED", "REFID", typeof(int), null, "REFNAME");
            DataTable referencesRemoved = AddTable(report, "REFSREMOVED", "REFID", typeof(int), null, "REFNAME");

            // Each relation puts a unique constraint on its parent column and a foreign key on its
            // child column, so parent keys must be unique and a child row needs its parent already
            // present.
            report.Relations.Add("PropertiesKey", entries.Columns["KEY"], propertyHeaders.Columns["KEY"]);
            report.Relations.Add("PropsHeaderToDetail", propertyHeaders.Columns["PROPSHDRID"], properties.Columns["PROPSHDRID"]);
            report.Relations.Add("PropsDetailToSub", properties.Columns["PROPID"], propertyValues.Columns["PROPID"]);
            report.Relations.Add("RefsKey", entries.Columns["KEY"], referenceHeaders.Columns["KEY"]);
            report.Relations.Add("RefsHeaderToAdded", referenceHeaders.Columns["REFID"], referencesAdded.Columns["REFID"]);
            report.Relations.Add("RefsHeaderToRemoved", referenceHeaders.Columns["REFID"], referencesRemoved.Columns["REFID"]);
            return report;
        }

        /// <summary>
        /// A table with its parent's key column, an optional id of its own and one text column, in
        /// that order.
        /// </summary>
        private static DataTable AddTable(DataSet report, string name, string parentColumn, Type parentType, string idColumn, string textColumn)
        {
            DataTable table = report.Tables.Add(name);
            table.Columns.Add(parentColumn, parentType);
            // PROPSSUB, REFSADDED and REFSREMOVED pass null here, so they have only the parent key
            // and text columns.
            if (idColumn != null)
            {
                table.Columns.Add(idColumn, typeof(int));
            }
            table.Columns.Add(textColumn, typeof(string));
            return table;
        }
    }
}
