/*
 * Wraps one OLE DB connection and one local transaction to a log database, works out whether the
 * server is SQL Server or Oracle, and reads log entries, object details, reference lists and
 * counts through stored procedures. A caller creates an instance and calls connectToLDB, which
 * opens the connection, starts the transaction and runs GetProviderVersion. Next it calls
 * GetSchemaInfo or GetAvailableSchemas to fill the owner prefix and schema records, then the
 * Filter, GetReferencesByIDs and GetCounts readers, and finally disconnFromLDB to commit before
 * Dispose. Provider type, version, owner prefix, schema records and the last error and exception
 * sit in static fields that every instance shares, so a call on any instance overwrites them.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Diagnostics;
using System.Globalization;
using System.Resources;
using System.Collections;

namespace Obrotro.Common.Commands
{
	/// <summary>
	/// LogDBConnection provides a wrapper for the db connection object.
	/// </summary>
	internal class LogDBConnection : IDisposable
	{
		/// <summary>
		/// Result codes returned by every database method in this class, where success is 0 and
		/// each failure value names the step that failed. Most methods also store the code in the
		/// static lastDBError.
		/// </summary>
		public enum  ConfigLogError : int
			{
				success = 0,
				failure = 1,
				failureConnectDB = 2,
				failureBeginTransaction = 3,
				failureSelectStatement = 4,
				failureStoredProcCall = 5,
				failureVersion = 6,
				failureVersionLevel = 7,
				failureNoAvailableSchemas = 8
			}

		/// <summary>
		/// Every stored procedure and object name is built as owner prefix + this +
		/// TableName_Prefix + suffix. For example, "_GetFarmData" yields
		/// "CtxLog_AdminTask__GetFarmData", with a double underscore because both the prefix and
		/// the suffix supply one.
		/// </summary>
		private const string ObrotroLogPrefix = "CtxLog_";
		private const string TableName_Prefix = "AdminTask_";

		/// <summary>
		/// Owned by this instance: connectToLDB creates and opens it, disconnFromLDB and Dispose
		/// close it, and the failure paths set it back to null.
		/// </summary>
		internal OleDbConnection myConnection;
		/// <summary>
		/// Every command in this class sets Transaction to this. With OleDb, a command on a
		/// connection that has a pending local transaction must be enlisted in it or it throws, so
		/// a new command has to copy this line.
		/// </summary>
		internal OleDbTransaction myTransaction;
		/// <summary>
		/// Static and shared by all instances, so it holds the outcome of the most recent call on
		/// any instance. Most methods reset it to success on entry and set a failure code in their
		/// catch blocks.
		/// </summary>
		public static LogDBConnection.ConfigLogError lastDBError = LogDBConnection.ConfigLogError.success;
		/// <summary>
		/// Holds the exception caught by the most recent failing call. It is also set when the SQL
		/// Server version probe fails on a non-SQL Server database, even though that path still
		/// returns success.
		/// </summary>
		public static Exception lastEx;
		/// <summary>
		/// Set to true on entry to GetSchemaInfo and never reset in this file, not even by Init.
		/// </summary>
		public static bool GetSICalled = false;
		/// <summary>
		/// Set to true on entry to GetAvailableSchemas and never reset in this file, not even by
		/// Init.
		/// </summary>
		public static bool GetASCalled = false;
		public static bool InitAlreadyCalled = false;

        /// <summary>
        /// Owner name plus trailing dot (for example "dbo."), or empty. Only GetSchemaInfo sets it.
        /// The three Filter methods and GetReferencesByIDs prefix their procedure names with it,
        /// and GetCounts uses m_SchemaInfo.owner instead.
        /// </summary>
        public static string m_OwnerPrefix = "";
		/// <summary>
		/// GetProviderVersion sets this to SQLServer or Oracle, and GetSchemaInfo falls back to
		/// SQLServer if it is still None. Each DbParameter and DbDataReader receives it, and the
		/// readers use it to decide whether to halve stored text lengths.
		/// </summary>
		public static LogDatabaseType m_DatabaseType = LogDatabaseType.None;
        /// <summary>
        /// GetCounts reads its owner field to build the procedure name. Init replaces it with a
        /// fresh record, and nothing else in this file assigns it.
        /// </summary>
        public static SchemaInfoRec m_SchemaInfo = new SchemaInfoRec();        // Only one SchemaInfo will be supported by data layer
        /// <summary>
        /// Rebuilt by GetAvailableSchemas with one record per owner whose procedure call succeeded,
        /// or by GetSchemaInfo with exactly one record. Both clear it first, so it never mixes
        /// results from the two.
        /// </summary>
        public static ArrayList m_arrSchemaInfoRecs = new ArrayList();   // List of available SchemaInfo records

        /// <summary>
        /// Raw version text taken from the server by GetProviderVersion: the full SQL Server
        /// product version, or the second tab-separated word of the Oracle banner.
        /// </summary>
        public static string m_DBProviderVersionString = "";
		/// <summary>
		/// Major.minor part of the version string as a decimal. GetSchemaInfo compares it with 8 to
		/// decide whether to look up the SQL Server owner.
		/// </summary>
		public static decimal m_DBProviderVersion = 0;
		/// <summary>
		/// Whatever the version string holds after its second dot, parsed as a decimal. On Oracle,
		/// only the third and fourth components are used.
		/// </summary>
		public static decimal m_DBProviderVersionLevel = 0;
		/// <summary>
		/// Static wrapper over m_DBProviderVersionString. GetProviderVersion writes through it.
		/// </summary>
		public static string ProviderVersionString
		{
			set { m_DBProviderVersionString = value; }
			get { return m_DBProviderVersionString; }
		}
		/// <summary>
		/// Static wrapper over m_DBProviderVersion.
		/// </summary>
		public static decimal ProviderVersion
		{
			set { m_DBProviderVersion = value; }
			get { return m_DBProviderVersion; }
		}
		/// <summary>
		/// Static wrapper over m_DBProviderVersionLevel.
		/// </summary>
		public static decimal ProviderVersionLevel
		{
			set { m_DBProviderVersionLevel = value; }
			get { return m_DBProviderVersionLevel; }
		}

		// Track whether Dispose has been called.
		private bool m_Disposed = false;

		/// <summary>
		/// LogDBConnection constructor
		/// </summary>
		internal LogDBConnection()
		{
			// Only the version string and level are cleared. ProviderVersion, the database type,
			// the owner prefix and the schema records keep whatever an earlier instance or Init
			// left, until connectToLDB runs GetProviderVersion again.
			LogDBConnection.m_DBProviderVersionString = "";
			LogDBConnection.m_DBProviderVersionLevel = 0;
		}


		/// <summary>
		/// LogDBConnection.Init: initialize
		/// </summary>
		public static void Init()
		{
			// Runs its body once per process. Later calls return at once, so state changed after
			// the first Init is not reset by calling Init again.
			if (LogDBConnection.InitAlreadyCalled == true)
			{
				return;
			}
			else
			{
                // The flag is set before the resets, so any second call returns even if the first
                // call has not finished.
                LogDBConnection.InitAlreadyCalled = true;
            }
			System.Diagnostics.Trace.Write("In LogDBConnection.Init(): ");
            System.Diagnostics.Trace.WriteLine(" - INITIALIZING.");


			// Returns the shared schema state to empty. The version fields, lastDBError and the
			// two Called flags are left as they are.
			LogDBConnection.m_OwnerPrefix = "";
			LogDBConnection.lastEx        = null;
			LogDBConnection.m_DatabaseType = LogDatabaseType.None;
			LogDBConnection.m_SchemaInfo = new SchemaInfoRec();
			LogDBConnection.m_arrSchemaInfoRecs = new ArrayList();
        }

		//This is to be the default connection string of this 
		//database connection.  
		private string default_connectString = "";

		/// <summary>
		/// connectToLDB(): attempts to connect to the LogDB database.
		/// </summary>
		/// <returns>ConfigLogError</returns>
		internal LogDBConnection.ConfigLogError connectToLDB(string p_connectString)
		{
			// Cleared first, so a caller reading lastDBError after this method sees only this
			// attempt's result.
			lastDBError = LogDBConnection.ConfigLogError.success;
			// A null string returns failureConnectDB without opening anything. lastDBError stays
			// success here and lastEx is not set.
			if( p_connectString == null)
			{
				System.Diagnostics.Trace.WriteLine("passed connection string is null.");
				return LogDBConnection.ConfigLogError.failureConnectDB;
			}

			string connString = p_connectString;
            // Appended to every connection string. PLSQLRSet is the Oracle OLE DB provider
            // attribute that lets PL/SQL stored procedures return rowsets, which the Filter and
            // count readers consume.
            connString += ";PLSQLRSet=1;";

            if (connString.Length == 0)
            {
                // If we're not passed a connect string, use the default.
                connString = default_connectString;
            }

            // Create and open the OleDbConnection
			try
			{
				// On any failure to create or open, the connection is set back to null. Callers
				// can therefore test myConnection to see whether connecting succeeded.
				myConnection = new OleDbConnection(connString);
				//Open the connection
				myConnection.Open();
			}
			catch(Exception ex)
			{
				System.Diagnostics.Trace.WriteLine(ex);
				myConnection=null;
				LogDBConnection.lastEx = ex;
                LogDBConnection.lastDBError = LogDBConnection.ConfigLogError.failureConnectDB;
				return LogDBConnection.lastDBError;
			}

			try
			{
                // The single transaction that every later command in this instance joins. No work
                // is committed until disconnFromLDB.
                myTransaction = myConnection.BeginTransaction();
				if (myTransaction == null)
				{
					// Turns a null transaction into the same failure path as an exception, so the
					// open connection is closed below.
					throw new InvalidOperationException();
				}
			}
			catch(Exception ex)
			{
				System.Diagnostics.Trace.WriteLine(ex);
				// Closes and disposes the connection that was just opened, so a failed connect
				// leaves no open connection behind.
				myConnection.Close();
				myConnection.Dispose();
				myConnection = null;
				LogDBConnection.lastEx = ex;
				LogDBConnection.lastDBError = LogDBConnection.ConfigLogError.failureBeginTransaction;
				return LogDBConnection.lastDBError;
			}

			// Runs inside the new transaction to set the database type and version. Its result is
			// returned unchanged. On the Oracle failure path it has already closed the connection
			// and set myConnection to null.
			LogDBConnection.ConfigLogError rtn = GetProviderVersion();
			if(rtn != LogDBConnection.ConfigLogError.success)
			{
				return rtn;
			}

			LogDBConnection.lastDBError = LogDBConnection.ConfigLogError.success;
			return LogDBConnection.lastDBError;
		}

		/// <summary>
		/// DisconnFromLDB: disconnect from database
		/// </summary>
		/// <returns></returns>
		internal LogDBConnection.ConfigLogError disconnFromLDB()
		{
			// Calling this again, or calling it after a failed connect, is harmless and reports
			// success.
			if (myConnection == null)
			{
				return LogDBConnection.ConfigLogError.success;
			}
			// Commits all work done through this instance. If Commit throws, the exception reaches
			// the caller and the connection is not closed here.
			myTransaction.Commit();
			myConnection.Close();
			myConnection.Dispose();
			return LogDBConnection.ConfigLogError.success;
		}


        internal ConfigLogError GetProviderVersion()
        {
            // The only assignment of a failure code in this method is followed by an immediate
            // return. Any other run that reaches the end therefore returns success, and parse
            // exceptions propagate instead.
            LogDBConnection.lastDBError = ConfigLogError.success;

            OleDbDataReader rsc = null;
            // Fixing en-US means '.' is always read as the decimal separator, whatever the culture
            // of the machine.
            IFormatProvider provider = new CultureInfo("en-US", true);

            // Test for SQL server
            try
            {
                OleDbCommand cmd = myConnection.CreateCommand();
                cmd.Transaction = myTransaction;
                // SERVERPROPERTY exists only on SQL Server. On Oracle this command throws, rsc
                // stays null, and control goes to the Oracle branch below.
                cmd.CommandText = "SELECT SERVERPROPERTY('productversion')";
                cmd.CommandType = CommandType.Text;

                rsc = cmd.ExecuteReader();
            }
            catch (Exception ex)
            {
                // The exception is only recorded. A failed probe is the expected signal that the
                // server is not SQL Server, so lastDBError stays success.
                lastEx = ex;
            }

            if (rsc != null)
            {
                // If the probe runs but returns no row, m_DatabaseType and the version fields keep
                // their previous values.
                if (rsc.Read())
                {
                    LogDBConnection.m_DatabaseType = LogDatabaseType.SQLServer;

                    LogDBConnection.ProviderVersionString = rsc.GetString(0);
                    System.Diagnostics.Trace.WriteLine("GetProviderVersion(): ProviderVersionString(SQL) = '" + LogDBConnection.ProviderVersionString + "'");

                    // d1 and d2 are the first and second dot positions. The string must contain at
                    // least two dots, or Substring receives -1 and throws out of this method.
                    int d1 = LogDBConnection.ProviderVersionString.IndexOf('.');
                    int d2 = LogDBConnection.ProviderVersionString.IndexOf('.', (d1 + 1));
                    System.Diagnostics.Trace.WriteLine("GetProviderVersion(): ProviderVersionString(SQL) = '" + LogDBConnection.ProviderVersionString + "', d1 = " + d1 + ", d2=" + d2);

                    // Example: "8.00.760" gives d1 = 1 and d2 = 4, so ProviderVersion = 8.00 and
                    // ProviderVersionLevel = 760. The decimal 8.00 equals 8, which matters for the
                    // check in GetSchemaInfo.
                    LogDBConnection.ProviderVersion = Convert.ToDecimal(LogDBConnection.ProviderVersionString.Substring(0, d2), provider);
                    LogDBConnection.ProviderVersionLevel = Convert.ToDecimal(LogDBConnection.ProviderVersionString.Substring(d2 + 1), provider);
                }
                // Closed before any other command runs on this connection, which OleDb requires
                // while a reader is open.
                rsc.Close();
            }
            else
            {
                // Not SQL Server, maybe Oracle
                LogDBConnection.m_DatabaseType = LogDatabaseType.Oracle;
                // The type is set to Oracle before the query. It stays Oracle even if the query
                // then fails.
                OleDbDataReader rso;
                try
                {
                    OleDbCommand cmd = myConnection.CreateCommand();
                    cmd.Transaction = myTransaction;
                    // Reads the row of the V$VERSION view whose banner starts with CORE. The
                    // version is taken from that row's banner text.
                    cmd.CommandText = "SELECT BANNER FROM V$VERSION WHERE BANNER LIKE 'CORE%'";
                    cmd.CommandType = CommandType.Text;

                    rso = cmd.ExecuteReader();
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Trace.WriteLine(ex);
                    // A failed Oracle query closes and discards the connection. The caller then
                    // receives failureSelectStatement from connectToLDB.
                    myConnection.Close();
                    myConnection.Dispose();
                    myConnection = null;
                    LogDBConnection.lastEx = ex;
                    LogDBConnection.lastDBError = LogDBConnection.ConfigLogError.failureSelectStatement;
                    return LogDBConnection.lastDBError;
                }
                if (rso != null)
                {
                    if (rso.Read())
                    {
                        LogDBConnection.m_DatabaseType = LogDatabaseType.Oracle;

                        string s = rso.GetString(0);
                        char[] token = { '\t' };
                        // Splits on tabs and drops empty pieces. The banner must have at least two
                        // pieces, or words[1] throws out of this method.
                        string[] words = s.Split(token, StringSplitOptions.RemoveEmptyEntries);
                        LogDBConnection.ProviderVersionString = words[1];

                        // d1 to d4 are the first four dot positions. The version needs at least
                        // four dots, or Substring receives a negative length and throws.
                        int d1 = LogDBConnection.ProviderVersionString.IndexOf('.');
                        int d2 = LogDBConnection.ProviderVersionString.IndexOf('.', (d1 + 1));
                        int d3 = LogDBConnection.ProviderVersionString.IndexOf('.', (d2 + 1));
                        int d4 = LogDBConnection.ProviderVersionString.IndexOf('.', (d3 + 1));
                        System.Diagnostics.Trace.WriteLine("GetProviderVersion(): ProviderVersionString(Oracle) = '" + LogDBConnection.ProviderVersionString + "', d1 = " + d1 + ", d2=" + d2 + ", d3 = " + d3 + ", d4=" + d4);

                        // Example: "9.2.0.1.0" gives d1 = 1, d2 = 3, d3 = 5 and d4 = 7.
                        // ProviderVersion = "9.2" becomes 9.2, and ProviderVersionLevel =
                        // Substring(4, 3) = "0.1" becomes 0.1.
                        LogDBConnection.ProviderVersion = Convert.ToDecimal(LogDBConnection.ProviderVersionString.Substring(0, d2), provider);
                        LogDBConnection.ProviderVersionLevel = Convert.ToDecimal(LogDBConnection.ProviderVersionString.Substring((d2 + 1), (d4 - d2 - 1)), provider);
                    }
                    rso.Close();
                }
            }

            return LogDBConnection.lastDBError;
        }


        internal ConfigLogError GetAvailableSchemas()
        {
            // Uses Oracle's sys.all_objects view, so this path assumes an Oracle connection. An
            // exception from the owner query is not caught here and reaches the caller.
            LogDBConnection.GetASCalled = true;
            LogDBConnection.lastDBError = ConfigLogError.success;

            // First, find the owner name of our database objects
            ArrayList arrOwners = new ArrayList();

            // AdminTask_ may appear many times, since so many parts of Oracle schema are common.  
            // Ignore if >1 objects appear with SAME name.
            string strOwnerSel = "SELECT owner from sys.all_objects WHERE (object_name = " +
                "UPPER('" + LogDBConnection.ObrotroLogPrefix + LogDBConnection.TableName_Prefix + "_GetFarmData'))";
            // Finds every owner that has an object with the upper-cased name
            // "CTXLOG_ADMINTASK__GETFARMDATA". Each returned row adds one owner, including
            // duplicates.
            OleDbCommand cmd = myConnection.CreateCommand();
            cmd.CommandText = strOwnerSel;
            cmd.CommandType = CommandType.Text;
            cmd.Transaction = myTransaction;

            OleDbDataReader rso = cmd.ExecuteReader();
            int ownerCount = 0;
            // Cleared before the procedure calls, so after this method the list holds only the
            // owners whose procedure call succeeded.
            LogDBConnection.m_arrSchemaInfoRecs.Clear();
            // The do/while over NextResult collects rows from every result set the reader returns,
            // not just the first.
            do
            {
                while (rso.Read())
                {
                    ownerCount++;
                    string owner = rso.GetString(0);
                    System.Diagnostics.Trace.WriteLine("GetAvailableSchemas(): Found Owner = '" + owner + "'");
                    arrOwners.Add(owner);
                }
            } while (rso.NextResult());
            // Closed before the per-owner commands run, because this connection can have only one
            // open reader.
            rso.Close();

            foreach (string owner in arrOwners)
            {
                // Owners come back without a dot, so one is added here to qualify the procedure
                // name, for example "OWNER." + "CtxLog_AdminTask__GetFarmData".
                string strOwnerPrefix = owner + ".";
                // Each owner gets a new command with its own three output parameters, so values
                // from one call cannot carry over to the next.
                cmd = myConnection.CreateCommand();
                cmd.CommandText = strOwnerPrefix + LogDBConnection.ObrotroLogPrefix + LogDBConnection.TableName_Prefix + "_GetFarmData";
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Transaction = myTransaction;
                OleDbParameter parmDatabaseType = new OleDbParameter("@DatabaseType", OleDbType.Integer);
                parmDatabaseType.Value = 0;
                parmDatabaseType.Direction = ParameterDirection.Output;
                cmd.Parameters.Add(parmDatabaseType);

                OleDbParameter parmSchemaVersion = new OleDbParameter("@SchemaVersion", OleDbType.Integer);
                parmSchemaVersion.Value = 0;
                parmSchemaVersion.Direction = ParameterDirection.Output;
                cmd.Parameters.Add(parmSchemaVersion);

                OleDbParameter parmFarmName = new OleDbParameter("@FarmName", OleDbType.VarWChar);
                // Output string parameters need a Size, which caps the returned name at 1024
                // characters.
                parmFarmName.Size = 1024;
                parmFarmName.Value = "";
                parmFarmName.Direction = ParameterDirection.Output;
                cmd.Parameters.Add(parmFarmName);

                try
                {
                    SchemaInfoRec siRec = new SchemaInfoRec();
                    System.Diagnostics.Trace.WriteLine("GetAvailableSchemas(): Calling '" + cmd.CommandText + "'");
                    // The output parameter values are read only after ExecuteNonQuery completes.
                    // The casts to int require the provider to return boxed Int32 values, and any
                    // mismatch lands in the catch.
                    cmd.ExecuteNonQuery();
                    siRec.owner = owner;
                    siRec.databaseType = (int)parmDatabaseType.Value;
                    siRec.schemaVersion = (int)parmSchemaVersion.Value;
                    siRec.farmName = parmFarmName.Value.ToString();

                    // A record is added only when the whole call and every cast succeeded.
                    m_arrSchemaInfoRecs.Add(siRec);
                }
                catch (Exception ex)
                {
                    string msg = ConfigurationLogging.ProgramResources.GetString("ErrorUnexpectedError") + "\n" + ex.Message;
                    System.Diagnostics.Trace.WriteLine("Exception in RetrieveDataSet. Source='" + ex.Source + "', Message = '" + ex.Message + "', StackTrace: " + ex.StackTrace);
                    lastEx = ex;
                    // A failing owner is recorded and the loop moves on to the next owner. The
                    // method then returns failureStoredProcCall even if other owners produced
                    // records.
                    lastDBError = LogDBConnection.ConfigLogError.failureStoredProcCall;
                }
            }

            // Counts the rows from the owner query, not the successful procedure calls. A result
            // of zero overrides any earlier error with failureNoAvailableSchemas.
            if (ownerCount == 0)
            {
                System.Diagnostics.Trace.WriteLine("LogDBConnection: No rows were returned for available schemas.");
                LogDBConnection.lastDBError = ConfigLogError.failureNoAvailableSchemas;
            }
            else
            {
                System.Diagnostics.Trace.WriteLine("LogDBConnection: Number of available schemas returned = " + ownerCount);
            }

            // Disposes only the last command created. The earlier per-owner commands are left to
            // the garbage collector.
            cmd.Dispose();

            return lastDBError;
        }
        
        
        
		/// <summary>
		/// GetSchemaInfo: get schema info
		/// </summary>
		/// <param name="p_SchemaInfo"></param>
		/// <returns></returns>
		internal LogDBConnection.ConfigLogError GetSchemaInfo(ref SchemaInfoRec p_SchemaInfo)
		{
			// On every path this method either returns early with failureSelectStatement or
			// failureStoredProcCall, or fills p_SchemaInfo and returns success.
			LogDBConnection.lastDBError = LogDBConnection.ConfigLogError.success;
			// These defaults (-1 and empty) survive if the procedure returns no rows, and are then
			// copied into p_SchemaInfo.
			int schemaVersion = -1;
			string farmName = "";

			LogDBConnection.GetSICalled = true;

			// First, find the owner name of our database objects
            LogDBConnection.m_OwnerPrefix = "";

            // If SQL Server, we don't know the owner.. derive it from owner table
            if (LogDBConnection.m_DBProviderVersion == 8)
            {
				try
				{
					OleDbCommand cmd = myConnection.CreateCommand();
					// Looks up the owning user of the object named "CTXLOG_ADMINTASK__GETFARMDATA"
					// through the sysusers and sysobjects catalog tables.
					cmd.CommandText = "SELECT sysusers.name FROM sysusers INNER JOIN sysobjects ON sysusers.uid = sysobjects.uid  WHERE (sysobjects.name = UPPER('" + LogDBConnection.ObrotroLogPrefix + LogDBConnection.TableName_Prefix + "_GetFarmData'))";
					cmd.CommandType = CommandType.Text;
					cmd.Transaction = myTransaction;
					try
					{
						OleDbDataReader rso = cmd.ExecuteReader();
						while(rso.Read())
						{
							// If more than one row matches, the last owner read wins. If no row
							// matches, the prefix stays empty.
							LogDBConnection.m_OwnerPrefix = rso.GetString(0) + ".";
						}
						rso.Close();
					}
					catch(Exception ex)
					{
						string msg = ConfigurationLogging.ProgramResources.GetString("ErrorUnexpectedError") + "\n" + ex.Message;
						System.Diagnostics.Trace.WriteLine("Exception in LogDBConnection.GetSchemaInfo() Source='" + ex.Source + "', Message = '" + ex.Message + "'");
						LogDBConnection.lastEx = ex;
						LogDBConnection.lastDBError = LogDBConnection.ConfigLogError.failureSelectStatement;
						return LogDBConnection.lastDBError;
					}
				}
				catch(Exception ex)
				{
					string msg = ConfigurationLogging.ProgramResources.GetString("ErrorUnexpectedError") + "\n" + ex.Message;
					System.Diagnostics.Trace.WriteLine("Exception in LogDBConnection.GetSchemaInfo(). Source='" + ex.Source + "', Message = '" + ex.Message + "'");
					LogDBConnection.lastEx = ex;
					LogDBConnection.lastDBError = LogDBConnection.ConfigLogError.failureSelectStatement;
					return LogDBConnection.lastDBError;
				}
			}



			try
			{
				// The procedure takes no parameters and returns a rowset read below.
				OleDbCommand cmd = myConnection.CreateCommand();
				cmd.CommandText = LogDBConnection.m_OwnerPrefix + LogDBConnection.ObrotroLogPrefix + LogDBConnection.TableName_Prefix + "_GetFarmData";
				cmd.CommandType = CommandType.StoredProcedure;
				cmd.Transaction = myTransaction;
				int cnt=0;
				try
				{
					OleDbDataReader rsc = cmd.ExecuteReader();
					// Columns are database type, schema version and farm name, in that order. The
					// type column is read but not stored. With several rows the last one wins.
					while(rsc.Read())
					{
						Int32 dbType = rsc.GetInt32(0);
						schemaVersion = rsc.GetInt32(1);
						farmName = rsc.GetString(2);
						cnt++;
					}
					// Closed before the next command can use the connection.
					rsc.Close();
				}
				catch(Exception ex)
				{
					string msg = ConfigurationLogging.ProgramResources.GetString("ErrorUnexpectedError") + "\n" + ex.Message;
					System.Diagnostics.Trace.WriteLine("Exception in LogDBConnection.GetSchemaInfo() Source='" + ex.Source + "', Message = '" + ex.Message + "'");
					LogDBConnection.lastEx = ex;
					LogDBConnection.lastDBError = LogDBConnection.ConfigLogError.failureStoredProcCall;
					return LogDBConnection.lastDBError;
				}

                // The list is replaced with this single record, so after this method
                // m_arrSchemaInfoRecs.Count is always 1 on success.
                LogDBConnection.m_arrSchemaInfoRecs.Clear();
				// Oracle or SQL Server detection normally sets the type earlier. This fallback
				// covers a connection where neither probe set it.
				if (LogDBConnection.m_DatabaseType == LogDatabaseType.None)
				{
					LogDBConnection.m_DatabaseType = LogDatabaseType.SQLServer;
				}
				p_SchemaInfo.databaseType = (int)LogDBConnection.m_DatabaseType;
				p_SchemaInfo.farmName = farmName;
				p_SchemaInfo.schemaVersion = schemaVersion;
				// Stores the owner prefix with its trailing dot, or an empty string.
				// GetAvailableSchemas stores owners without the dot.
				p_SchemaInfo.owner = LogDBConnection.m_OwnerPrefix;
                // Adds p_SchemaInfo after all its fields are filled, so the list and the caller's
                // record hold the same values.
                LogDBConnection.m_arrSchemaInfoRecs.Add(p_SchemaInfo);
				cmd.Dispose();
				LogDBConnection.lastDBError = LogDBConnection.ConfigLogError.success;
			}
			catch(Exception ex)
			{
				string msg = ConfigurationLogging.ProgramResources.GetString("ErrorUnexpectedError") + "\n" + ex.Message;
				System.Diagnostics.Trace.WriteLine("Exception in LogDBConnection. Source='" + ex.Source + "', Message = '" + ex.Message + "'");
				LogDBConnection.lastEx = ex;
				LogDBConnection.lastDBError = LogDBConnection.ConfigLogError.failureStoredProcCall;
			}
			return LogDBConnection.lastDBError;
		}

		/// <summary>
		/// FilterLogEntry: retrieves log entries
		/// </summary>
		/// <param name="DateTimeBegin"></param>
		/// <param name="DateTimeEnd"></param>
		/// <param name="UserNameFilter"></param>
		/// <param name="LogEvent1"></param>
		/// <param name="LogEvent2"></param>
		/// <param name="LogEvent3"></param>
		/// <param name="LogEvent4"></param>
		/// <param name="logEntryList"></param>
		/// <returns></returns>
		internal LogDBConnection.ConfigLogError FilterLogEntry(
              DateTime DateTimeBegin
            , DateTime DateTimeEnd
            , string   UserNameFilter
            , long     LogEvent1
            , long     LogEvent2
            , long     LogEvent3
            , long     LogEvent4
            , ref SortedList logEntryList
        )
		{
			// Returns success only if every row was read and added. On failure, rows added before
			// the exception stay in logEntryList.
			LogDBConnection.lastDBError = LogDBConnection.ConfigLogError.success;

			LogDBConnection.ConfigLogError rtn = LogDBConnection.ConfigLogError.success;

			try
			{
				long iCnt = 0;
				OleDbCommand cmd = myConnection.CreateCommand();
				// Uses the owner prefix from GetSchemaInfo, so that method should run first on SQL
				// Server 8 databases, or the unqualified name is looked up instead.
				cmd.CommandText = LogDBConnection.m_OwnerPrefix + LogDBConnection.ObrotroLogPrefix + LogDBConnection.TableName_Prefix + "_GetLogEntries"; 
				cmd.CommandType = CommandType.StoredProcedure; 
				cmd.Transaction = myTransaction;

				// DbParameter receives the database type. The procedure takes the parameters in
				// the order they are added here: begin, end, user name and four event codes.
				DbParameter parmDateTimeBegin = new DbParameter("DateTimeBegin", OleDbType.DBTimeStamp);
				parmDateTimeBegin.DatabaseType = LogDBConnection.m_DatabaseType;
				// Both bounds are converted to UTC before binding. A DateTime of Unspecified kind
				// is treated as local time by ToUniversalTime.
				parmDateTimeBegin.Value = DateTimeBegin.ToUniversalTime();
				parmDateTimeBegin.Direction = ParameterDirection.Input;
				cmd.Parameters.Add(parmDateTimeBegin);
            
				DbParameter parmDateTimeEnd = new DbParameter("DateTimeEnd", OleDbType.DBTimeStamp);
				parmDateTimeEnd.DatabaseType = LogDBConnection.m_DatabaseType;
				parmDateTimeEnd.Value = DateTimeEnd.ToUniversalTime();
				parmDateTimeEnd.Direction = ParameterDirection.Input;
				cmd.Parameters.Add(parmDateTimeEnd);
                
				DbParameter parmUserNameFilter = new DbParameter("UserName", OleDbType.VarWChar);
				parmUserNameFilter.DatabaseType = LogDBConnection.m_DatabaseType;
				parmUserNameFilter.Size = 1024;
				// A null filter is sent as an empty string instead of a database null.
				parmUserNameFilter.Value = (UserNameFilter == null) ? "" : UserNameFilter; 
				parmUserNameFilter.Direction = ParameterDirection.Input;
				cmd.Parameters.Add(parmUserNameFilter);
            
				DbParameter parmLogEvent1 = new DbParameter("LogEvent1", OleDbType.Integer);
				parmLogEvent1.DatabaseType = LogDBConnection.m_DatabaseType;
				parmLogEvent1.Value = LogEvent1;
				parmLogEvent1.Direction = ParameterDirection.Input;
				cmd.Parameters.Add(parmLogEvent1);
            
				DbParameter parmLogEvent2 = new DbParameter("LogEvent2", OleDbType.Integer);
				parmLogEvent2.DatabaseType = LogDBConnection.m_DatabaseType;
				parmLogEvent2.Value = LogEvent2;
				parmLogEvent2.Direction = ParameterDirection.Input;
				cmd.Parameters.Add(parmLogEvent2);
            
				DbParameter parmLogEvent3 = new DbParameter("LogEvent3", OleDbType.Integer);
				parmLogEvent3.DatabaseType = LogDBConnection.m_DatabaseType;
				parmLogEvent3.Value = LogEvent3;
				parmLogEvent3.Direction = ParameterDirection.Input;
				cmd.Parameters.Add(parmLogEvent3);
            
				DbParameter parmLogEvent4 = new DbParameter("LogEvent4", OleDbType.Integer);
				parmLogEvent4.DatabaseType = LogDBConnection.m_DatabaseType;
				parmLogEvent4.Value = LogEvent4;
				parmLogEvent4.Direction = ParameterDirection.Input;
				cmd.Parameters.Add(parmLogEvent4);

				// Both readers sit in using blocks, so they are disposed even when a row fails
				// partway through.
				using (OleDbDataReader rsc = cmd.ExecuteReader())
				{
					// The DbDataReader wrapper is given the database type and does all column
					// reads. Column positions 0 to 5 must match the procedure's select list.
					using (DbDataReader rsci = new DbDataReader(LogDBConnection.m_DatabaseType, rsc))
					{
						iCnt = 0;
						// NextResult lets rows from every result set the procedure returns go into
						// the same list.
						do
						{
							while (rsci.Read())
							{
								iCnt++;
								AdminEventDetail entryRec = new AdminEventDetail();
								entryRec.LogEntry_RecordID	= rsci.GetInteger(0);
								entryRec.SiteId             = rsci.GetInteger(1);
								entryRec.LogEvent		    = rsci.GetInteger(2);
								entryRec.Date_Time		    = rsci.GetDateTime(3);
								entryRec.LogOnUserName	    = rsci.GetString(4);
								entryRec.Status			    = rsci.GetInteger(5);
								// Entries from this method have no object or reference, so both
								// ids are 0 in the key and the record.
								entryRec.Object_RecordId    = 0;
								entryRec.RefList_RecordID   = 0;
								// The key is Date_Time.ToBinary(), then SiteId with no separator,
								// then the three ids joined by "_". For example, binary time B,
								// site 3 and entry 17 give "B3_17_0_0".
								string recDateTime = entryRec.Date_Time.ToBinary().ToString(CultureInfo.CurrentCulture) + entryRec.SiteId.ToString() + "_" + entryRec.LogEntry_RecordID.ToString() + "_" + entryRec.Object_RecordId.ToString() + "_" + entryRec.RefList_RecordID.ToString();
								// SortedList.Add throws on a duplicate key. The catch below then
								// turns that into failureStoredProcCall.
								logEntryList.Add(recDateTime, entryRec);
							}
						} while (rsci.NextResult());
					}
				}
				rtn = LogDBConnection.ConfigLogError.success;
			}
			catch(Exception ex)
			{
				string msg = ConfigurationLogging.ProgramResources.GetString("ErrorUnexpectedError") + "\n" + ex.Message;
				System.Diagnostics.Trace.WriteLine("Exception in RetrieveDataSet. Source='" + ex.Source + "', Message = '" + ex.Message + "'");
				LogDBConnection.lastEx = ex;
				LogDBConnection.lastDBError = LogDBConnection.ConfigLogError.failureStoredProcCall;
				rtn = LogDBConnection.lastDBError;
			}
			return rtn;
		}

        /// <summary>
        /// FilterLogObjectMerged: retrieves log entries with object details merged.
        /// </summary>
        /// <param name="DateTimeBegin"></param>
        /// <param name="DateTimeEnd"></param>
        /// <param name="UserNameFilter"></param>
        /// <param name="refObjectType"></param>
        /// <param name="refObjectName"></param>
        /// <param name="logObjectMergedList"></param>
        /// <returns></returns>
        internal LogDBConnection.ConfigLogError FilterLogObjectMerged(
                DateTime   DateTimeBegin
            ,   DateTime   DateTimeEnd
            ,   string     UserNameFilter
            ,   int        refObjectType
            ,   string     refObjectName
            ,   ref SortedList logObjectMergedList
        )
        {
            // On failure this method returns failureStoredProcCall but leaves lastDBError at the
            // success set here. Callers must check the return value.
            LogDBConnection.lastDBError = LogDBConnection.ConfigLogError.success;

            LogDBConnection.ConfigLogError rtn = LogDBConnection.ConfigLogError.success;

            try
            {
                long iCnt = 0;
                OleDbCommand cmd = myConnection.CreateCommand();
                // Same owner-prefix rule as FilterLogEntry, with the parameters begin, end, user
                // name, object type and object name.
                cmd.CommandText = LogDBConnection.m_OwnerPrefix + LogDBConnection.ObrotroLogPrefix + LogDBConnection.TableName_Prefix + "_GetLogObjects";
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Transaction = myTransaction;

                DbParameter parmDateTimeBegin = new DbParameter("DateTimeBegin", OleDbType.DBTimeStamp);
                parmDateTimeBegin.DatabaseType = LogDBConnection.m_DatabaseType;
                parmDateTimeBegin.Value = DateTimeBegin.ToUniversalTime();
                parmDateTimeBegin.Direction = ParameterDirection.Input;
                cmd.Parameters.Add(parmDateTimeBegin);

                DbParameter parmDateTimeEnd = new DbParameter("DateTimeEnd", OleDbType.DBTimeStamp);
                parmDateTimeEnd.DatabaseType = LogDBConnection.m_DatabaseType;
                parmDateTimeEnd.Value = DateTimeEnd.ToUniversalTime();
                parmDateTimeEnd.Direction = ParameterDirection.Input;
                cmd.Parameters.Add(parmDateTimeEnd);

                DbParameter parmUserNameFilter = new DbParameter("UserName", OleDbType.VarWChar);
                parmUserNameFilter.DatabaseType = LogDBConnection.m_DatabaseType;
                parmUserNameFilter.Size = 1024;
                parmUserNameFilter.Value = (UserNameFilter == null) ? "" : UserNameFilter;
                parmUserNameFilter.Direction = ParameterDirection.Input;
                cmd.Parameters.Add(parmUserNameFilter);

                DbParameter parmRefObjectType = new DbParameter("ObjectType", OleDbType.Integer);
                parmRefObjectType.DatabaseType = LogDBConnection.m_DatabaseType;
                parmRefObjectType.Value = refObjectType;
                parmRefObjectType.Direction = ParameterDirection.Input;
                cmd.Parameters.Add(parmRefObjectType);

                DbParameter parmRefObjectName = new DbParameter("ObjectName", OleDbType.VarWChar);
                parmRefObjectName.DatabaseType = LogDBConnection.m_DatabaseType;
                parmRefObjectName.Size = 1024;
                // A null object name is sent as an empty string, the same as the user name filter.
                parmRefObjectName.Value = (refObjectName == null) ? "" : refObjectName;
                parmRefObjectName.Direction = ParameterDirection.Input;
                cmd.Parameters.Add(parmRefObjectName);

                using (OleDbDataReader rsc = cmd.ExecuteReader())
                {
                    using (DbDataReader rsci = new DbDataReader(LogDBConnection.m_DatabaseType, rsc))
                    {
                        iCnt = 0;
                        do
                        {
                            while (rsci.Read())
                            {
                                iCnt++;
                                AdminEventDetail entryRec = new AdminEventDetail();
                                entryRec.LogEntry_RecordID = rsci.GetInteger(0);
                                entryRec.SiteId = rsci.GetInteger(1);
                                entryRec.LogEvent = rsci.GetInteger(2);
                                entryRec.Date_Time = rsci.GetDateTime(3);
                                entryRec.LogOnUserName = rsci.GetString(4);
                                entryRec.Status = rsci.GetInteger(5);
                                // Column 7 is never read. Columns 8 to 11 hold the task type,
                                // object type, name and property list length.
                                entryRec.Object_RecordId = rsci.GetInteger(6);
                                entryRec.Admin_TaskType = rsci.GetInteger(8);
                                entryRec.Object_Type = rsci.GetInteger(9);
                                entryRec.Object_Name = rsci.GetString(10);
                                entryRec.Property_List_Len = rsci.GetInteger(11);
                                if (LogDBConnection.m_DatabaseType == LogDatabaseType.SQLServer)
                                {
                                    // On SQL Server the stored length counts bytes of a two-byte
                                    // Unicode string, so halving it gives characters. For example,
                                    // 18000 bytes become 9000 characters.
                                    entryRec.Property_List_Len /= 2;
                                }
                                int pos = 0;
                                int numRead = 0;
                                int buflen = 0;

                                // Reads the text in column 12 in slices of up to 4000 characters
                                // starting at pos. For 9000 characters that means slices of 4000,
                                // 4000 and 1000, after which pos = 9000 ends the loop.
                                do
                                {
                                    buflen = entryRec.Property_List_Len - pos;
                                    if (buflen > 4000)
                                    {
                                        buflen = 4000;
                                    }
                                    // With a length of 0 the body still runs once, with an empty
                                    // buffer.
                                    char[] buffer = new char[buflen];

                                    numRead = (int)rsci.GetChars((long)12, pos, buffer, 0, buflen);
                                    // Only the numRead characters actually returned are kept, so a
                                    // short read leaves no padding in Property_List.
                                    string tstr = new String(buffer, 0, numRead);
                                    entryRec.Property_List += tstr;
                                    pos += numRead;

                                } while (pos < entryRec.Property_List_Len);

                                entryRec.Admin_Task_FormatResId = rsci.GetInteger(13);

                                // Object-level rows carry no reference, so the last key part is 0
                                // and keys differ from FilterLogReference rows only by their
                                // object id.
                                entryRec.RefList_RecordID = 0;
                                string recDateTime = entryRec.Date_Time.ToBinary().ToString(CultureInfo.CurrentCulture) + entryRec.SiteId.ToString() + "_" + entryRec.LogEntry_RecordID.ToString() + "_" + entryRec.Object_RecordId.ToString() + "_" + entryRec.RefList_RecordID.ToString();
                                logObjectMergedList.Add(recDateTime, entryRec);
                            }
                        } while (rsci.NextResult());
                    }
                }

                LogDBConnection.lastDBError = LogDBConnection.ConfigLogError.success;
                rtn = LogDBConnection.lastDBError;
            }
            catch (Exception ex)
            {
                string msg = ConfigurationLogging.ProgramResources.GetString("ErrorUnexpectedError") + "\n" + ex.Message;
                System.Diagnostics.Trace.WriteLine("Exception in RetrieveDataSet. Source='" + ex.Source + "', Message = '" + ex.Message + "'");
                LogDBConnection.lastEx = ex;
                rtn = LogDBConnection.ConfigLogError.failureStoredProcCall;
            }
            return rtn;
        }

        /// <summary>
        /// FilterLogReference: retrieves log references with matching.
        /// </summary>
        /// <param name="DateTimeBegin"></param>
        /// <param name="DateTimeEnd"></param>
        /// <param name="UserNameFilter"></param>
        /// <param name="refObjectType"></param>
        /// <param name="RefObjectName"></param>
        /// <param name="logRefMergedList"></param>
        /// <returns></returns>
        internal LogDBConnection.ConfigLogError FilterLogReference(
                DateTime   DateTimeBegin
            ,   DateTime   DateTimeEnd
            ,   string     UserNameFilter
            ,   int        refObjectType
            ,   string     RefObjectName
            ,   ref SortedList logRefMergedList
        )
        {
            // Returns lastDBError, which is success unless the catch below ran. Rows added before
            // a failure stay in logRefMergedList.
            LogDBConnection.lastDBError = LogDBConnection.ConfigLogError.success;

            long iCnt = 0;

            try
            {
                OleDbCommand cmd = myConnection.CreateCommand();
                // Takes the same five parameters as FilterLogObjectMerged but calls the reference
                // procedure, which adds columns 14 to 16.
                cmd.CommandText = LogDBConnection.m_OwnerPrefix + LogDBConnection.ObrotroLogPrefix + LogDBConnection.TableName_Prefix + "_GetLogRefs";
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Transaction = myTransaction;

                DbParameter parmDateTimeBegin = new DbParameter("DateTimeBegin", OleDbType.DBTimeStamp);
                parmDateTimeBegin.DatabaseType = LogDBConnection.m_DatabaseType;
                parmDateTimeBegin.Value = DateTimeBegin.ToUniversalTime();
                parmDateTimeBegin.Direction = ParameterDirection.Input;
                cmd.Parameters.Add(parmDateTimeBegin);

                DbParameter parmDateTimeEnd = new DbParameter("DateTimeEnd", OleDbType.DBTimeStamp);
                parmDateTimeEnd.DatabaseType = LogDBConnection.m_DatabaseType;
                parmDateTimeEnd.Value = DateTimeEnd.ToUniversalTime();
                parmDateTimeEnd.Direction = ParameterDirection.Input;
                cmd.Parameters.Add(parmDateTimeEnd);

                DbParameter parmUserNameFilter = new DbParameter("UserName", OleDbType.VarWChar);
                parmUserNameFilter.DatabaseType = LogDBConnection.m_DatabaseType;
                parmUserNameFilter.Size = 1024;
                parmUserNameFilter.Value = (UserNameFilter == null) ? "" : UserNameFilter;
                parmUserNameFilter.Direction = ParameterDirection.Input;
                cmd.Parameters.Add(parmUserNameFilter);

                DbParameter parmRefObjectType = new DbParameter("ObjectType", OleDbType.Integer);
                parmRefObjectType.DatabaseType = LogDBConnection.m_DatabaseType;
                parmRefObjectType.Value = refObjectType;
                parmRefObjectType.Direction = ParameterDirection.Input;
                cmd.Parameters.Add(parmRefObjectType);

                DbParameter parmRefObjectName = new DbParameter("ObjectName", OleDbType.VarWChar);
                parmRefObjectName.DatabaseType = LogDBConnection.m_DatabaseType;
                parmRefObjectName.Size = 1024;
                parmRefObjectName.Value = (RefObjectName == null) ? "" : RefObjectName;
                parmRefObjectName.Direction = ParameterDirection.Input;
                cmd.Parameters.Add(parmRefObjectName);

                using (OleDbDataReader rsc = cmd.ExecuteReader())
                {
                    using (DbDataReader rsci = new DbDataReader(LogDBConnection.m_DatabaseType, rsc))
                    {
                        iCnt = 0;
                        do
                        {
                            while (rsci.Read())
                            {
                                iCnt++;
                                AdminEventDetail entryRec = new AdminEventDetail();
                                entryRec.LogEntry_RecordID = rsci.GetInteger(0);
                                entryRec.SiteId = rsci.GetInteger(1);
                                entryRec.LogEvent = rsci.GetInteger(2);
                                entryRec.Date_Time = rsci.GetDateTime(3);
                                entryRec.LogOnUserName = rsci.GetString(4);
                                entryRec.Status = rsci.GetInteger(5);
                                entryRec.Object_RecordId = rsci.GetInteger(6);
                                entryRec.Admin_TaskType = rsci.GetInteger(8);
                                entryRec.Object_Type = rsci.GetInteger(9);
                                entryRec.Object_Name = rsci.GetString(10);
                                entryRec.Property_List_Len = rsci.GetInteger(11);
                                if (LogDBConnection.m_DatabaseType == LogDatabaseType.SQLServer)
                                {
                                    entryRec.Property_List_Len /= 2;
                                }
                                int pos = 0;
                                int numRead = 0;
                                int buflen = 0;

                                // Property_List_Len is in "bytes", SQL Server is unicode - so divide by 2 for # of chars..
                                do
                                {
                                    buflen = entryRec.Property_List_Len - pos;
                                    if (buflen > 4000)
                                    {
                                        buflen = 4000;      // Read at most 4000 chars... Varswhar 4000 == 8000 bytes max per unicode row//
                                    }
                                    char[] buffer = new char[buflen];

                                    numRead = (int)rsci.GetChars((long)12, pos, buffer, 0, buflen);
                                    string tstr = new String(buffer, 0, numRead);
                                    entryRec.Property_List += tstr;
                                    pos += numRead;

                                } while (pos < entryRec.Property_List_Len && pos > 1);

                                entryRec.Admin_Task_FormatResId = rsci.GetInteger(13);

                                // The reference record id is the last part of the key, so several
                                // references of one object land under separate keys.
                                entryRec.RefList_RecordID = rsci.GetInteger(14);
                                entryRec.RefList_ObjectType = rsci.GetInteger(15);
                                entryRec.RefList_SeqID = rsci.GetInteger(16);

                                string recDateTime = entryRec.Date_Time.ToBinary().ToString(CultureInfo.CurrentCulture) + entryRec.SiteId.ToString() + "_" + entryRec.LogEntry_RecordID.ToString() + "_" + entryRec.Object_RecordId.ToString() + "_" + entryRec.RefList_RecordID.ToString();
                                logRefMergedList.Add(recDateTime, entryRec);
                            }
                        } while (rsci.NextResult());
                    }
                }
            }
            catch(Exception ex)
            {
                string msg = ConfigurationLogging.ProgramResources.GetString("ErrorUnexpectedError") + "\n" + ex.Message;
                System.Diagnostics.Trace.WriteLine("Exception in RetrieveDataSet. Source='" + ex.Source + "', Message = '" + ex.Message + "'");
                LogDBConnection.lastEx = ex;
                LogDBConnection.lastDBError = LogDBConnection.ConfigLogError.failureStoredProcCall;
            }
            return LogDBConnection.lastDBError;
        }

        /// <summary>
        /// GetReferencesByIDs: retrieves log references by IDs.
        /// </summary>
        /// <param name="refLogEntry_RecordID"></param>
        /// <param name="refObjectRecID"></param>
        /// <param name="refSiteID"></param>
		/// <param name="logRefList"></param>
		/// <returns></returns>
        internal LogDBConnection.ConfigLogError GetReferencesByIDs(
                long        refLogEntry_RecordID
            ,   long        refObjectRecID
            ,   long        refSiteID
            ,	ref SortedList logRefList
        )
        {
            // Only the site id and object record id go to the procedure. refLogEntry_RecordID is
            // used only to build each key.
            LogDBConnection.lastDBError = LogDBConnection.ConfigLogError.success;

            try
            {
                long iCnt = 0;
                OleDbCommand cmd = myConnection.CreateCommand();
                cmd.CommandText = LogDBConnection.m_OwnerPrefix + LogDBConnection.ObrotroLogPrefix + LogDBConnection.TableName_Prefix + "_GetRefsByKeys";
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Transaction = myTransaction;

                // Parameter order is site id, then object record id, which the procedure must
                // match.
                DbParameter parmSearchSiteID = new DbParameter("SearchSiteID", OleDbType.Integer);
                parmSearchSiteID.DatabaseType = LogDBConnection.m_DatabaseType;
                parmSearchSiteID.Value = refSiteID;
                parmSearchSiteID.Direction = ParameterDirection.Input;
                cmd.Parameters.Add(parmSearchSiteID);

                DbParameter parmSearchObjectRecordID = new DbParameter("SearchObjectRecordID", OleDbType.Integer);
                parmSearchObjectRecordID.DatabaseType = LogDBConnection.m_DatabaseType;
                parmSearchObjectRecordID.Value = refObjectRecID;
                parmSearchObjectRecordID.Direction = ParameterDirection.Input;
                cmd.Parameters.Add(parmSearchObjectRecordID);

                using (OleDbDataReader rsc = cmd.ExecuteReader())
                {
                    using (DbDataReader rsci = new DbDataReader(LogDBConnection.m_DatabaseType, rsc))
                    {
                        iCnt = 0;

                        // Loop through item return rows

                        do
                        {
                            while (rsci.Read())
                            {
                                iCnt++;

                                ReferenceDetail dtl = new ReferenceDetail();
                                dtl.RefList_RecordID        = rsci.GetInteger(0);
                                dtl.RefList_ObjectType      = rsci.GetInteger(1);
                                dtl.NamesAdded_Len          = rsci.GetInteger(2);
                                if (LogDBConnection.m_DatabaseType == LogDatabaseType.SQLServer)
                                {
                                    // Same byte-to-character halving as the log readers, applied
                                    // separately to the added and removed name lists.
                                    dtl.NamesAdded_Len /= 2;
                                }

                                int pos = 0;
                                int numRead = 0;
                                int buflen = 0;

                                do
                                {
                                    buflen = dtl.NamesAdded_Len - pos;
                                    // Checks for a positive length, so an empty list skips the
                                    // read and leaves RefList_NamesAdded unchanged.
                                    if (buflen > 0)
                                    {
                                        if (buflen > 4000)
                                        {
                                            buflen = 4000;
                                        }
                                        char[] buffer = new char[buflen];

                                        // Column 3 holds the added names and is read in slices of
                                        // up to 4000 characters.
                                        numRead = (int)rsci.GetChars((long)3, pos, buffer, 0, buflen);
                                        string tstr = new String(buffer, 0, numRead);
                                        System.Diagnostics.Trace.WriteLine("GRBYID(NA): tstr = '" + tstr + "'");
                                        dtl.RefList_NamesAdded += tstr;
                                        pos += numRead;
                                    }

                                } while ((pos < dtl.NamesAdded_Len) && (pos > 1));

                                dtl.RefList_FormatResId_Added = rsci.GetInteger(4);

                                dtl.NamesRemoved_Len = rsci.GetInteger(5);
                                if (LogDBConnection.m_DatabaseType == LogDatabaseType.SQLServer)
                                {
                                    dtl.NamesRemoved_Len /= 2;
                                }
                                pos = 0;
                                numRead = 0;
                                buflen = 0;

                                do
                                {
                                    buflen = dtl.NamesRemoved_Len - pos;
                                    if (buflen > 0)
                                    {
                                        if (buflen > 4000)
                                        {
                                            buflen = 4000;
                                        }
                                        char[] buffer = new char[buflen];

                                        // Column 6 holds the removed names and is read in the same
                                        // slices as column 3.
                                        numRead = (int)rsci.GetChars((long)6, pos, buffer, 0, buflen);
                                        string tstr = new String(buffer, 0, numRead);
                                        System.Diagnostics.Trace.WriteLine("GRBYID(NR): tstr = '" + tstr + "'");
                                        dtl.RefList_NamesRemoved += tstr;
                                        pos += numRead;
                                    }

                                } while ((pos < dtl.NamesRemoved_Len) && (pos > 1));

                                dtl.RefList_FormatResId_Removed = rsci.GetInteger(7);

                                dtl.RefList_SeqID   = rsci.GetInteger(8);

                                // Example: entry 17, site 3, object 42 and reference 5 give
                                // "17_3_42_5". The order differs from the key order used in the
                                // Filter methods.
                                string recDatetime = refLogEntry_RecordID.ToString() + "_" + refSiteID.ToString() + "_" + refObjectRecID.ToString() + "_" + dtl.RefList_RecordID.ToString();
                                // A duplicate key throws, and the catch reports it as
                                // failureStoredProcCall.
                                logRefList.Add(recDatetime, dtl);
                            }
                        } while (rsci.NextResult());
                    }
                }
            }
            catch (Exception ex)
            {
                string msg = ConfigurationLogging.ProgramResources.GetString("ErrorUnexpectedError") + "\n" + ex.Message;
                System.Diagnostics.Trace.WriteLine("Exception in RetrieveDataSet. Source='" + ex.Source + "', Message = '" + ex.Message + "'");
                LogDBConnection.lastEx = ex;
                LogDBConnection.lastDBError = LogDBConnection.ConfigLogError.failureStoredProcCall;
            }
            return LogDBConnection.lastDBError;
        }

        /// <summary>
        /// GetCounts: retrieves log counts
        /// </summary>
        /// <param name="DateTimeBegin"></param>
        /// <param name="DateTimeEnd"></param>
        /// <param name="UserNameFilter"></param>
        /// <param name="LogEvent1"></param>
        /// <param name="LogEvent2"></param>
        /// <param name="LogEvent3"></param>
        /// <param name="LogEvent4"></param>
        /// <param name="refObjectType"></param>
        /// <param name="refObjectName"></param>
        /// <param name="RecCount"></param>
        /// <returns></returns>
        internal LogDBConnection.ConfigLogError GetCounts(
              DateTime DateTimeBegin
            , DateTime DateTimeEnd
            , string   UserNameFilter
            , long     LogEvent1
            , long     LogEvent2
            , long     LogEvent3
            , long     LogEvent4
            , int      refObjectType
            , string   refObjectName
            , ref int[] RecCount
        )
		{
			// Returns success only after all three counts are stored. Any exception, including a
			// missing row, returns failureStoredProcCall.
			LogDBConnection.lastDBError = LogDBConnection.ConfigLogError.success;
			try
			{
				OleDbCommand cmd = myConnection.CreateCommand();
				// Owner comes from m_SchemaInfo, not m_OwnerPrefix. On Oracle a dot is appended,
				// so the owner there must be stored without one.
				string ownerName = LogDBConnection.m_SchemaInfo.owner;
				if(LogDBConnection.m_DatabaseType == LogDatabaseType.Oracle)
				{
					ownerName += ".";
				}
				cmd.CommandText = ownerName + LogDBConnection.ObrotroLogPrefix + LogDBConnection.TableName_Prefix + "_GetCounts"; 
				cmd.CommandType = CommandType.StoredProcedure; 
				cmd.Transaction = myTransaction;

				// Takes nine parameters: the four filters of FilterLogEntry, then object type and
				// name. The procedure must accept them in this order.
				DbParameter parmDateTimeBegin = new DbParameter("DateTimeBegin", OleDbType.DBTimeStamp);
				parmDateTimeBegin.DatabaseType = LogDBConnection.m_DatabaseType;
				parmDateTimeBegin.Value = DateTimeBegin.ToUniversalTime();
				parmDateTimeBegin.Direction = ParameterDirection.Input;
				cmd.Parameters.Add(parmDateTimeBegin);
            
				DbParameter parmDateTimeEnd = new DbParameter("DateTimeEnd", OleDbType.DBTimeStamp);
				parmDateTimeEnd.DatabaseType = LogDBConnection.m_DatabaseType;
				parmDateTimeEnd.Value = DateTimeEnd.ToUniversalTime();
				parmDateTimeEnd.Direction = ParameterDirection.Input;
				cmd.Parameters.Add(parmDateTimeEnd);
                
				DbParameter parmUserNameFilter = new DbParameter("UserName", OleDbType.VarWChar);
				parmUserNameFilter.DatabaseType = LogDBConnection.m_DatabaseType;
				parmUserNameFilter.Size = 1024;
				parmUserNameFilter.Value = (UserNameFilter == null) ? "" : UserNameFilter; 
				parmUserNameFilter.Direction = ParameterDirection.Input;
				cmd.Parameters.Add(parmUserNameFilter);
            
				DbParameter parmLogEvent1 = new DbParameter("LogEvent1", OleDbType.Integer);
				parmLogEvent1.DatabaseType = LogDBConnection.m_DatabaseType;
				parmLogEvent1.Value = LogEvent1;
				parmLogEvent1.Direction = ParameterDirection.Input;
				cmd.Parameters.Add(parmLogEvent1);
            
				DbParameter parmLogEvent2 = new DbParameter("LogEvent2", OleDbType.Integer);
				parmLogEvent2.DatabaseType = LogDBConnection.m_DatabaseType;
				parmLogEvent2.Value = LogEvent2;
				parmLogEvent2.Direction = ParameterDirection.Input;
				cmd.Parameters.Add(parmLogEvent2);
            
				DbParameter parmLogEvent3 = new DbParameter("LogEvent3", OleDbType.Integer);
				parmLogEvent3.DatabaseType = LogDBConnection.m_DatabaseType;
				parmLogEvent3.Value = LogEvent3;
				parmLogEvent3.Direction = ParameterDirection.Input;
				cmd.Parameters.Add(parmLogEvent3);
            
				DbParameter parmLogEvent4 = new DbParameter("LogEvent4", OleDbType.Integer);
				parmLogEvent4.DatabaseType = LogDBConnection.m_DatabaseType;
				parmLogEvent4.Value = LogEvent4;
				parmLogEvent4.Direction = ParameterDirection.Input;
				cmd.Parameters.Add(parmLogEvent4);

                DbParameter parmRefObjectType = new DbParameter("ObjectType", OleDbType.Integer);
                parmRefObjectType.DatabaseType = LogDBConnection.m_DatabaseType;
                parmRefObjectType.Value = refObjectType;
                parmRefObjectType.Direction = ParameterDirection.Input;
                cmd.Parameters.Add(parmRefObjectType);

                DbParameter parmRefObjectName = new DbParameter("ObjectName", OleDbType.VarWChar);
                parmRefObjectName.DatabaseType = LogDBConnection.m_DatabaseType;
                parmRefObjectName.Size = 1024;
                parmRefObjectName.Value = (refObjectName == null) ? "" : refObjectName;
                parmRefObjectName.Direction = ParameterDirection.Input;
                cmd.Parameters.Add(parmRefObjectName);

				// One row is read, and its first three columns fill RecCount. The caller must
				// supply an array of at least three elements.
				OleDbDataReader rsc = cmd.ExecuteReader();
				DbDataReader rsci = new DbDataReader(LogDBConnection.m_DatabaseType, rsc);
                // The return value of Read is not checked, so the values below assume the
                // procedure always returns one row.
                rsci.Read();

                RecCount[0]  = rsci.GetInteger(0);
                RecCount[1]  = rsci.GetInteger(1);
                RecCount[2]  = rsci.GetInteger(2);
                // Released explicitly because this method does not use using blocks. The OleDb
                // reader must be closed before the connection runs another command.
                rsci.Dispose();
                rsc.Close();

                return LogDBConnection.ConfigLogError.success;
            }
            catch(Exception ex)
			{
				string msg = ConfigurationLogging.ProgramResources.GetString("ErrorUnexpectedError") + "\n" + ex.Message;
				System.Diagnostics.Trace.WriteLine("Exception in RetrieveDataSet. Source='" + ex.Source + "', Message = '" + ex.Message + "'");
				LogDBConnection.lastEx = ex;
				LogDBConnection.lastDBError = LogDBConnection.ConfigLogError.failureStoredProcCall;
				return LogDBConnection.lastDBError;
            }
		}

		/// <summary>
		/// Implement IDisposable.
		/// Do not make this method virtual.
		/// A derived class should not be able to override this method.
		/// </summary>
		public void Dispose()
		{
			// Closes the connection without committing. Closing with the transaction still pending
			// rolls it back, so callers must call disconnFromLDB first to keep their work.
			Dispose(true);
			// This object will be cleaned up by the Dispose method.
			// Therefore, you should call GC.SupressFinalize to
			// take this object off the finalization queue 
			// and prevent finalization code for this object
			// from executing a second time.
			GC.SuppressFinalize(this);
		}


		// Dispose(bool disposing) executes in two distinct scenarios.
		// If disposing equals true, the method has been called directly
		// or indirectly by a user's code. Managed and unmanaged resources
		// can be disposed.
		// If disposing equals false, the method has been called by the 
		// runtime from inside the finalizer and you should not reference 
		// other objects. Only unmanaged resources can be disposed.
		private void Dispose(bool disposing)
		{
			// Check to see if Dispose has already been called.
			if(!this.m_Disposed)
			{
				// If disposing equals true, dispose all managed 
				// and unmanaged resources.
				if(disposing)
				{
					// Dispose managed resources.
                    if (myConnection != null)
                    {
                        // The transaction object is not disposed separately. Disposing its
                        // connection ends it.
                        myConnection.Dispose();
                    }
                }

				// Indicate that the instance has been disposed.
				m_Disposed = true;   
			}
		}
    }
}
