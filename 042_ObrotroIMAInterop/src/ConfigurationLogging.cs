/*
 * Reads configuration log entries from a SQL Server stored procedure into a DataSet and turns
 * logged values into text. Callers set UserName, ObjectType and ObjectName on an instance and then
 * call Generate; only UserName reaches the query. Failures that Generate handles pile up in
 * ErrorMessages for the caller to read afterwards. Static fields hold one program resource manager
 * and four log resource managers, and ResourceIDHandler searches the four in order when it turns a
 * stored resource ID into text.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Resources;
using System.Data;
using System.Data.SqlClient;
using Obrotro.Common.Commands;

namespace Obrotro.IMA.Interop
{
    public class ConfigurationLogging
    {
        /// <summary>
        /// This method returns the name of the log object type.
        /// </summary>
        /// <param name="p_LOT"></param>
        /// <returns></returns>
        internal static string GetResFromLOTEnum(LogObjectType p_LOT)
        {
            // Returns the enum member name without consulting any resource table; an undefined
            // numeric value comes back as its digits.
            return p_LOT.ToString();
        }

        internal static string RootElementName
        {
            get { return "configuration-logging-output"; }
        }

        #region Members
        private const int c_CurrentVersion = 2;
        private const int IDS_SETMPCOLLECTIONSCHEDULESETTINGS_ADD_FMT = 700039;
        private const int IDS_SETMPCOLLECTIONSCHEDULESETTINGS_MOD_FMT = 700040;
        private const int IDS_SETMPCOLLECTIONSCHEDULESETTINGS_DEL_FMT = 700041;
        private const int IDS_MPCOLLECTIONSCHEDULE_GRID_NEW = 700108;
        private const int IDS_MPCOLLECTIONSCHEDULE_GRID_OLD = 700109;

        /// <summary>
        /// Static initializers run before the class is first used, so these managers exist before
        /// any lookup; a missing resource shows up only later, at GetString.
        /// </summary>
        internal static ResourceManager c_ProgramResources = LoadProgramResources();
        /// <summary>
        /// Order matters: lookups stop at the first manager that returns a string, so an ID found
        /// in an earlier table hides the same ID in later ones.
        /// </summary>
        internal static ResourceManager[] c_LogResources = LoadLogResources();

        internal enum LogAdminTaskType
        {
            None = 0,
            Created = 1,
            Modified = 2,
            Removed = 3,
        }
        internal enum LogEntryStatus
        {
            Success = 0,
            Unconfirmed = 1,
            Failure = 2,
        }
        internal enum LogEventType
        {
            None = 0,
            Created = 1,
            Cleared = 2,
        }
        #endregion

        /// <summary>
        /// This method is used to extract Property value
        /// </summary>
        /// <param name="p_r"></param>
        /// <returns></returns>
        internal static string extractPropertyValue(DataRow p_r)
        {
            //Get handle to resouce manager
            ResourceIDHandler idHandler = new ResourceIDHandler();

            String sValue = "";
            // A blank ValStr becomes a single space, so the fallback result is never an empty
            // string.
            string sStr = " ";
            string returnStr = p_r["ValStr"].ToString();
            if (returnStr.Length != 0)
            {
                sStr = returnStr;
            }

            sValue = sStr;

            // Each non-null typed column below overwrites the value set before it, so when several
            // are filled the last one wins, in this order: ValResId, ValDateTime, ValDouble,
            // ValInteger, ValBoolean.
            if (p_r["ValResId"] != DBNull.Value)
            {

                String sValResId = p_r["ValResId"].ToString();
                // ID 5002 is returned as its own digits, with no lookup and no later column
                // checked.
                if (sValResId.Equals("5002"))
                    return sValResId;

                // When no log resource has the ID, or the lookup throws, the result is null and
                // the raw ID text is kept instead; a non-numeric ValResId makes int.Parse throw
                // out of this method.
                sValue = idHandler.getPropertyName(int.Parse(sValResId, System.Globalization.CultureInfo.CurrentCulture));
                if (sValue == null)
                {
                    sValue = sValResId;
                }
            }

            if (p_r["ValDateTime"] != DBNull.Value)
            {
                // Parsed as UTC and, without AdjustToUniversal, converted to local time before
                // being formatted in the current culture.
                sValue = DateTime.Parse(p_r["ValDateTime"].ToString(), System.Globalization.CultureInfo.CurrentCulture, System.Globalization.DateTimeStyles.AssumeUniversal).ToString();
            }
            if (p_r["ValDouble"] != DBNull.Value)
            {
                // Round-trips through the current culture, so 1234.5 prints as 1234,5 under a
                // culture that uses a decimal comma.
                sValue = double.Parse(p_r["ValDouble"].ToString(), System.Globalization.CultureInfo.CurrentCulture).ToString(System.Globalization.CultureInfo.CurrentCulture);
            }
            if (p_r["ValInteger"] != DBNull.Value)
            {
                sValue = int.Parse(p_r["ValInteger"].ToString(), System.Globalization.CultureInfo.CurrentCulture).ToString(System.Globalization.CultureInfo.CurrentCulture);

            }
            if (p_r["ValBoolean"] != DBNull.Value)
            {
                // Always yields "True" or "False"; the culture argument does not change how a bool
                // is written.
                sValue = bool.Parse(p_r["ValBoolean"].ToString()).ToString(System.Globalization.CultureInfo.CurrentCulture);
            }

            return sValue;
        }
        private static ResourceManager LoadProgramResources()
        {
            return new ResourceManager("Obrotro.IMA.Interop.ConfigLogResource", System.Reflection.Assembly.GetExecutingAssembly());
        }

        private static ResourceManager[] LoadLogResources()
        {
            return new ResourceManager[] {
			new ResourceManager("Obrotro.IMA.Interop.MfLogResource", System.Reflection.Assembly.GetExecutingAssembly()),
			new ResourceManager("Obrotro.IMA.Interop.SMALogResource", System.Reflection.Assembly.GetExecutingAssembly()),
			new ResourceManager("Obrotro.IMA.Interop.RMLogResource", System.Reflection.Assembly.GetExecutingAssembly()),
			new ResourceManager("Obrotro.IMA.Interop.IMLogResource", System.Reflection.Assembly.GetExecutingAssembly())
			};
        }

        /// <summary>
        /// Starts as NONE and an empty name; ConfigLogReport overwrites these only for a non-null
        /// type or a non-empty name.
        /// </summary>
        private LogObjectType m_ObjType = LogObjectType.NONE;
        private string m_ObjName = "";

        /// <summary>
        /// Collects messages from handled failures across every Generate call on this instance;
        /// nothing clears it.
        /// </summary>
        private List<string> errorMessages = new List<string>();

        internal int[] recLimits = new int[] { 500, 100, 100 };

        public ConfigurationLogging()
        {
        }

        /// <summary>
        /// Property defined to return Resource Manager
        /// </summary>
        public static ResourceManager ProgramResources
        {
            get { return c_ProgramResources; }
        }

        /// <summary>
        /// Property defined to return Resource Manager
        /// </summary>
        public static ResourceManager LogResources
        {
            // Exposes only the first of the four log managers, whereas ResourceIDHandler searches
            // all four.
            get { return c_LogResources[0]; }
        }

        /// <summary>
        /// Stores User Name
        /// </summary>
        public string UserName
        {
            get { return m_UserName; }
            set { m_UserName = value; }
        }
        /// <summary>
        /// Null until set; Generate sends an empty string in that case.
        /// </summary>
        private string m_UserName;
        internal bool persistAllProperties;
        internal bool showingAllEntries;

        internal LogObjectType ObjectType
        {
            get { return m_ObjType; }
            set { m_ObjType = value; }
        }

        public string ObjectName
        {
            get { return m_ObjName; }
            set { m_ObjName = value; }
        }

        /// <summary>
        /// Reads the configuration log entries from 'from' to 'to' (of UserName, when set) out of
        /// the logging database into a DataSet holding one table, TADMINEVENT. A failure is added
        /// to ErrorMessages and leaves the DataSet empty.
        /// </summary>
        public DataSet Generate(string connectionString, DateTime from, DateTime to)
        {
            // Created before the try, so a handled failure still returns a DataSet, either empty
            // or partly filled.
            DataSet result = new DataSet();
            try
            {
                using (SqlConnection connection = new SqlConnection(connectionString))
                using (SqlCommand command = connection.CreateCommand())
                {
                    command.CommandText = "CtxLog_AdminTask__GetLogEntries";
                    command.CommandType = CommandType.StoredProcedure;
                    // Both bounds go to UTC: a Utc-kind value passes unchanged, while Local and
                    // Unspecified values are treated as local time.
                    command.Parameters.AddWithValue("@DateTimeBegin", from.ToUniversalTime());
                    command.Parameters.AddWithValue("@DateTimeEnd", to.ToUniversalTime());
                    command.Parameters.AddWithValue("@UserName", m_UserName ?? "");
                    // Adds four parameters, @LogEvent1 to @LogEvent4, each set to 0.
                    for (int i = 1; i <= 4; i++)
                        command.Parameters.AddWithValue("@LogEvent" + i, 0);
                    // Fill opens and closes the connection itself; the rows land in a table named
                    // TADMINEVENT.
                    using (SqlDataAdapter adapter = new SqlDataAdapter(command))
                        adapter.Fill(result, "TADMINEVENT");
                }
            }
            catch (Exception e)
            {
                // Only SQL, invalid-operation and argument errors become messages; any other
                // exception is rethrown with its stack intact.
                if (!(e is SqlException || e is InvalidOperationException || e is ArgumentException))
                    throw;
                LogError(e.Message);
            }
            return result;
        }

        private void LogError(string msg)
        {
            errorMessages.Add(msg);
        }

        /// <summary>
        /// Returns the live list rather than a copy; ConfigLogReport passes it on to its caller.
        /// </summary>
        public IList<string> ErrorMessages
        {
            get { return errorMessages; }
        }

    }
}
