/*
 * Turns a configuration-log report into a flat list of cmdlet entries. GetConfigLogReport maps the
 * optional filters to open-ended bounds and calls Generate through a shared static interface. It
 * converts each TADMINEVENT row, together with its related property and reference child rows, and
 * then records any report errors. Alongside sit the logging helpers: resource managers loaded in
 * static fields, a value extractor that chooses among the typed columns of a property row, a
 * resource-ID lookup that searches the log resource managers in order and fills placeholders, and
 * small formatting helpers for report parameters.
 */
using System;
using System.Reflection;
using System.Data;
using System.Resources;
using System.Text;
using System.Management.Automation;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;

namespace Obrotro.Common.Commands
{
    internal class ConfigLogReportModel : BaseModel<Obrotro.Common.Commands.Data.CtxConfigurationLogEntry>
    {
        /// <summary>
        /// Static, so every model instance generates its report through this one object; replacing
        /// it changes the source for all of them.
        /// </summary>
        internal static IConfigurationLogReport ConfigLogItf = new ConfigLogReport();

        /// <summary>
        /// Generate this report
        /// </summary>
        internal void GetConfigLogReport(string connectionString, DateTime? timeFrom, DateTime? timeTo, Data.LogItemType? itemType, string itemName, string userName)
        {
            // A null type is passed on as "no item-type filter"; otherwise the enum's underlying
            // integer is sent.
            Nullable<int> type = null;
            if (itemType.HasValue)
            {
                type = (int)itemType.Value;
            }
            // A missing bound is widened to DateTime.MinValue or DateTime.MaxValue, so the range
            // is open on that side.
            ConfigurationLogReportData report = ConfigLogItf.Generate(connectionString, timeFrom ?? DateTime.MinValue, timeTo ?? DateTime.MaxValue, type, itemName, userName);

            // Each TADMINEVENT row becomes one output entry, in table order, so the data set
            // returned must contain that table.
            foreach (DataRow entry in report.Data.Tables["TADMINEVENT"].Rows)
            {
                Add(ToConfigurationLogEntry(entry));
            }

            // Errors are added only after all entries, each tagged with this method's name and the
            // connection string.
            foreach (string error in report.Errors)
            {
                AddError(error, "GetConfigLogReport", connectionString);
            }
        }

        /// <summary>
        /// Transform a config log entry into cmdlet output
        /// </summary>
        private static Data.CtxConfigurationLogEntry ToConfigurationLogEntry(DataRow entry)
        {
            // Load the base information
            Data.CtxConfigurationLogEntry result = new Data.CtxConfigurationLogEntry();
            // These are direct casts, so KEY, date-time and logon-username must hold non-null
            // values of exactly these types; a DBNull here throws InvalidCastException.
            result.EntryId = (string)entry["KEY"];
            result.Date = (DateTime)entry["date-time"];
            result.Account = (string)entry["logon-username"];

            // A DBNull admin-tasktype is what marks a non-admin event; any other value is cast to
            // a task type in the else branch.
            if (entry["admin-tasktype"] is System.DBNull)
            {
                // This is a non admin event. The information is filled in depending on the log event type.
                switch ((ConfigurationLogging.LogEventType)entry["logevent"])
                {
                    case ConfigurationLogging.LogEventType.Created:
                        result.TaskType = Data.LogTaskType.Added;
                        result.Description = LocalizedStrings.ConfigurationLogCreated;
                        break;
                    case ConfigurationLogging.LogEventType.Cleared:
                        result.TaskType = Data.LogTaskType.Cleared;
                        result.Description = LocalizedStrings.ConfigurationLogCleared;
                        break;
                    // LogEventType.None and any value outside the enum get an empty description
                    // and TaskType None.
                    default:
                        result.Description = "";
                        result.TaskType = Data.LogTaskType.None;
                        break;
                }

                // For these events the item name is the localized log name rather than objectname,
                // and Details starts empty; a property header below may still replace Description
                // and Details.
                result.ItemType = (Data.LogItemType)entry["objecttype"];
                result.ItemName = LocalizedStrings.ConfigurationLog;
                result.Details = new Data.LogPropertyDetail[] { };
            }
            else
            {
                // This is an admin event. The information is filled in using admin-tasktype.
                result.TaskType = (Data.LogTaskType)entry["admin-tasktype"];
                // Admin events set no Description or Details here, so those stay unset unless the
                // entry has at least one property header.
                result.ItemType = (Data.LogItemType)entry["objecttype"];
                result.ItemName = (string)entry["objectname"];
            }

            // Set up the log properties
            List<LogProperty> properties = new List<LogProperty>();
            // Walks the relation chain entry to header (PropertiesKey), header to property
            // (PropsHeaderToDetail), and property to sub-value (PropsDetailToSub); every one of
            // these relations must exist in the data set.
            foreach (DataRow header in entry.GetChildRows("PropertiesKey"))
            {
                List<Data.LogPropertyDetail> detail = new List<Data.LogPropertyDetail>();
                foreach (DataRow prop in header.GetChildRows("PropsHeaderToDetail"))
                {
                    List<string> vals = new List<string>();
                    foreach (DataRow val in prop.GetChildRows("PropsDetailToSub"))
                    {
                        vals.Add((string)val["SUBVAL"]);
                    }
                    string oldValue = null;
                    string newValue = null;
                    // Values are filled only when a task type is present; otherwise both stay
                    // null, and the property name is still recorded.
                    if (result.TaskType != null)
                    {
                        // Based on the action and property set up the virtual columns.
                        switch (result.TaskType.Value)
                        {
                            // Modified reads the first sub-value as new and the last as old. For
                            // example, ["B", "A"] gives New B and Old A. A single value makes both
                            // the same, and no values leaves both null.
                            case Data.LogTaskType.Modified:
                                newValue = vals.FirstOrDefault();
                                oldValue = vals.LastOrDefault();
                                break;
                            case Data.LogTaskType.Added:
                                newValue = vals.FirstOrDefault();
                                break;
                            case Data.LogTaskType.Removed:
                                oldValue = vals.FirstOrDefault();
                                break;
                            default:
                                break;
                        }
                    }
                    // Set up the individual details
                    detail.Add(new Data.LogPropertyDetail { PropertyName = (string)prop["PNAME"], OldValue = oldValue, NewValue = newValue });
                }

                // Set up the property lists
                properties.Add(new LogProperty { Description = (string)header["PROPSHDRDESC"], Details = detail.ToArray() });
            }

            // Package the main property down the base information.
            if (properties.Count > 0)
            {
                // The first header's description and details become the entry's own. With no
                // headers, the values set above are kept.
                LogProperty mainProperty = properties[0];
                result.Description = mainProperty.Description;
                result.Details = mainProperty.Details.ToArray();
            }

            // References are grouped per header by its OTYPE, with added and removed names read
            // through two separate relations. Headers with neither are skipped, so References
            // holds only non-empty groups and is an empty array rather than null when there are
            // none.
            List<Data.LogReference> tempreferences = new List<Data.LogReference>();
            foreach (DataRow reference in entry.GetChildRows("RefsKey"))
            {
                List<string> refsAdded = new List<string>();
                foreach (DataRow added in reference.GetChildRows("RefsHeaderToAdded"))
                {
                    refsAdded.Add((string)added["REFNAME"]);
                }

                List<string> refsRemoved = new List<string>();
                foreach (DataRow removed in reference.GetChildRows("RefsHeaderToRemoved"))
                {
                    refsRemoved.Add((string)removed["REFNAME"]);
                }
                if (refsAdded.Count > 0 || refsRemoved.Count > 0)
                {
                    tempreferences.Add(new Data.LogReference { ReferenceType = (string)reference["OTYPE"], Added = refsAdded.ToArray(), Removed = refsRemoved.ToArray() });
                }
            }
            result.References = tempreferences.ToArray();
            return result;
        }
    }
    /// <summary>
    /// Intermediate pairing of one property header's description with the details built from its
    /// rows.
    /// </summary>
    internal class LogProperty
    {
        public string Description { get; set; }
        public Data.LogPropertyDetail[] Details { get; set; }
    }

    internal partial class ConfigurationLogging
    {
        #region constants

        private const int c_CurrentVersion = 2;

        private const int IDS_SETMPCOLLECTIONSCHEDULESETTINGS_ADD_FMT = 700039;
        private const int IDS_SETMPCOLLECTIONSCHEDULESETTINGS_MOD_FMT = 700040;
        private const int IDS_SETMPCOLLECTIONSCHEDULESETTINGS_DEL_FMT = 700041;

        private const int IDS_MPCOLLECTIONSCHEDULE_GRID_NEW = 700108;
        private const int IDS_MPCOLLECTIONSCHEDULE_GRID_OLD = 700109;

        #endregion

        //static fields

        internal static ResourceManager c_ProgramResources = LoadProgramResources();
        /// <summary>
        /// Order matters: getResourceString uses the first manager in this array that knows an ID.
        /// </summary>
        internal static ResourceManager[] c_LogResources = LoadLogResources();

        /// <summary>
        /// Values match the integer logevent column, which ToConfigurationLogEntry casts to this
        /// enum.
        /// </summary>
        internal enum LogEventType
        {
            None = 0,
            Created = 1,
            Cleared = 2
        }

        internal enum LogAdminTaskType
        {
            None = 0,
            Created = 1,
            Modified = 2,
            Removed = 3
        }

        internal enum LogEntryStatus
        {
            Success = 0,
            Unconfirmed = 1,
            Failure = 2
        }

        /// <summary>
        /// Returns the enum member's name as is, with no resource lookup.
        /// </summary>
        internal static string GetResFromLOTEnum(LogObjectType p_LOT)
        {
            return p_LOT.ToString();
        }
        internal static string RootElementName { get { return "configuration-logging-output"; } }

        /// <summary>
        /// Typed columns are checked in a fixed order (string, resource ID, date-time, double,
        /// integer, boolean), and the last non-null one wins. For example, ValStr "x" with
        /// ValInteger 5 returns "5". An empty ValStr alone yields a single space.
        /// </summary>
        internal static string extractPropertyValue(DataRow p_r)  // Retrieve the correct info from Thunderbird info
        {
            ResourceIDHandler resourceHandler = new ResourceIDHandler();

            string sPropVal = "";
            string sTempVal = "";
            string sValue = p_r["ValStr"].ToString();   // Specific approach to String data only

            if (sValue.Length != 0)
                sTempVal = sValue;
            else
                sTempVal = " ";
            sPropVal = sTempVal;

            if (p_r["ValResId"] != System.DBNull.Value)  // This represents a resource ID to be looked up
            {
                string sValResId = p_r["ValResId"].ToString();  // Nominal info as sometimes it is not a resource

                // If this is the deployment address, then don't use the resource system & just return it
                if (sValResId.Equals("5002"))
                {
                    return sValResId;
                }

                // int.Parse throws on a non-numeric ID. A lookup that returns null falls back to
                // the raw ID text.
                sPropVal = resourceHandler.getPropertyName(int.Parse(sValResId, CultureInfo.CurrentCulture));
                if (sPropVal == null)
                {
                    sPropVal = sValResId;   // Nominal info if resource not found
                }
            }

            if (p_r["ValDateTime"] != System.DBNull.Value)
                sPropVal = DateTime.Parse(p_r["ValDateTime"].ToString(), CultureInfo.CurrentCulture, DateTimeStyles.AssumeUniversal).ToString();
            if (p_r["ValDouble"] != System.DBNull.Value)
                sPropVal = (double.Parse(p_r["ValDouble"].ToString(), CultureInfo.CurrentCulture)).ToString(CultureInfo.CurrentCulture);
            if (p_r["ValInteger"] != System.DBNull.Value)
                sPropVal = (int.Parse(p_r["ValInteger"].ToString(), CultureInfo.CurrentCulture)).ToString(CultureInfo.CurrentCulture);
            if (p_r["ValBoolean"] != System.DBNull.Value)
                sPropVal = bool.Parse(p_r["ValBoolean"].ToString()).ToString(CultureInfo.CurrentCulture);

            return sPropVal;

        }


        //instance fields

        private LogObjectType m_ObjType = LogObjectType.NONE;
        private string m_ObjName = "";

        internal bool persistAllProperties;

        internal int[] recLimits = { 500, 100, 100 };

        internal bool showingAllEntries;

        /// <summary>
        /// Filled by LogError and handed out as the same list through ErrorMessages, so callers see
        /// later additions and can modify it.
        /// </summary>
        private List<string> errorMessages = new List<string>();

        private string m_UserName;

        private static ResourceManager LoadProgramResources()
        {
            return new ResourceManager("Obrotro.Common.Commands.ConfigLogResource", Assembly.GetExecutingAssembly());
        }

        private static ResourceManager[] LoadLogResources()
        {
            return new ResourceManager[]
                {
                    new ResourceManager("Obrotro.Common.Commands.MfLogResource", Assembly.GetExecutingAssembly()),
                    new ResourceManager("Obrotro.Common.Commands.SMALogResource", Assembly.GetExecutingAssembly()),
                    new ResourceManager("Obrotro.Common.Commands.RMLogResource", Assembly.GetExecutingAssembly()),
                    new ResourceManager("Obrotro.Common.Commands.IMLogResource", Assembly.GetExecutingAssembly())
                };
        }

        //instance properties

        public static ResourceManager ProgramResources { get { return c_ProgramResources; } }
        /// <summary>
        /// Exposes only the first log resource manager, while lookups in ResourceIDHandler search
        /// all of them.
        /// </summary>
        public static ResourceManager LogResources { get { return c_LogResources[0]; } }

        internal LogObjectType ObjectType
        {
            get { return m_ObjType; }
            set { m_ObjType = value; }
        }
        public string ObjectName
        {
            get
            {
                return m_ObjName;
            }
            set
            {
                m_ObjName = value;
            }
        }

        //instance methods

        private void LogError(string msg)
        {
            errorMessages.Add(msg);
        }

        public IList<string> ErrorMessages
        {
            get { return errorMessages; }
        }

        public string UserName
        {
            get
            {
                return m_UserName;
            }
            set
            {
                m_UserName = value;
            }
        }
    }

    /// <summary>
    ///   Does handling if IDs within the log are resources
    /// </summary>
    internal class ResourceIDHandler
    {
        /// <summary>
        /// These three getters are identical wrappers over getResourceString and differ only in
        /// their names.
        /// </summary>
        internal string getPropertyName(long propResId)
        {
            return getResourceString(propResId);
        }

        internal string getFormatResString(long fmtResId)
        {
            return getResourceString(fmtResId);
        }

        internal string getValueResString(long valResId)
        {
            return getResourceString(valResId);
        }

        internal string getResourceString(long someID)
        { 
            string ResString = null;
            string nstrID = null;
            int idx = 0;
            /* What is encoded in the ID fields should be an index into the list of 
             * log resources. Entries that do not find their resource id in a resource 
             * manager are checked against the other resource managers in turn.
             */
            try
            {
                nstrID = someID.ToString(CultureInfo.CurrentCulture);
                // ResourceManager.GetString returns null for a missing key, so the next manager is
                // tried. For example, an ID present in the second and third managers yields the
                // second's string.
                for (idx = 0; idx < ConfigurationLogging.c_LogResources.Length && ResString == null; idx++)
                {
                    ResString = ConfigurationLogging.c_LogResources[idx].GetString(nstrID);
                }
                if (ResString != null)
                {
                    // %T and %N are replaced with the public fields below. If a field is null,
                    // String.Replace simply removes the placeholder.
                    if (ResString.Contains("%T"))
                        ResString = ResString.Replace("%T", txtObjectType);
                    if (ResString.Contains("%N"))
                        ResString = ResString.Replace("%N", txtObjectName);
                }
            }
            catch (Exception e)
            {
                // Any exception, such as a missing resource manifest, is traced with the manager
                // index and ID, and null is returned, which callers treat as "not found".
                Trace.WriteLine("Exception in LogResources.GetString: IDX=" + idx + ", ID:'" + nstrID + "', Source:'" + e.Source + "', Message:'" + e.Message + "'");
                return null;
            }
            return ResString;
        }
        public string txtObjectType;
        public string txtObjectName;
    }

    internal static class ReportParams
    {
        public static string FormatGenerationTime(DateTime time)
        {
            // Appends the local offset as a sign plus hh:mm. For example, 14:00 at UTC+2 converts
            // to 12:00 universal, giving " +" and the duration 02:00:00, cut to "02:00". A time
            // whose Kind is Utc converts to itself and gets "+00:00".
            string result = time.ToString();
            DateTime universal = time.ToUniversalTime();
            if (time >= universal)
                result += " +";
            else
                result += " -";
            TimeSpan offset = time - universal;
            result += offset.Duration().ToString().Substring(0, 5);
            return result;
        }

        public static string UserString()
        {
            string user = Environment.UserName;
            string domain = Environment.ExpandEnvironmentVariables("%USERDOMAIN%");
            if (!string.IsNullOrEmpty(domain))
            {
                return domain + "\\" + user;
            }
            return user;
        }
    }

    /// <summary>
    /// Holds a From and To pair of times.
    /// </summary>
    internal class ReportTimeSpan
    {
        public DateTime From { get; set; }
        public DateTime To { get; set; }
    }

}
