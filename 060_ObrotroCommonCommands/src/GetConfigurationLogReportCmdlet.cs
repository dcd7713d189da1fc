using System;
using System.Management.Automation;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using Obrotro.Common.Commands.Data;

namespace Obrotro.Common.Commands
{
    /// <summary>
    /// The Configuration Log Report is a record of all changes to the database.  
    /// This cmdlet provides a view of the Configuration Log Report for a given 
    /// timeperiod.
    /// </summary>
    /// <remarks>
    /// This command accepts the path to the Configuration Log database as a
    /// parameter, connects to that database, and retrieves a list of changes 
    /// that have been made to the given database.  Changes can be filtered by 
    /// time, type, object name, and / or admin name.
    /// 
    /// The command returns both the manually requested changes, as well as the 
    /// outomatically stored changes.  Automatically stored changes are required
    /// in order to properly display historic changes in the console; if the 
    /// requested operation causes the loss of historic data, than the data is  
    /// recovered and stored in the Configuration Log.
    /// 
    /// When removing a hosted application, since the application is not only
    /// removed from the farm, but folder browse is done the affect any  
    /// subscribed Program Neighborhood clients are also stored in the Configuration
    /// Log Report.
    /// </remarks>
    [Cmdlet(VerbsCommon.Get, "CtxConfigurationLogReport")]
    [XAOutputType(typeof(CtxConfigurationLogEntry))]
    public class GetConfigurationLogReportCmdlet : BaseCmdlet
    {
        #region Public Properties

        #region Path Paramenter Set

        /// <summary>
        /// We allow a localized group of calls to regester a datasource for use while 
        /// the console is opened.
        /// </summary>
        [ValidateNotNullOrEmpty]
        [Parameter(Mandatory = true, Position = 0, ParameterSetName = "ByFolderPath")]
        public string DataLinkPath { get; set; }


        /// <summary>
        /// This ConnectionString obtained from the /path/to/data.udl file is used to query the configuration log
        /// </summary>
        [ValidateNotNullOrEmpty]
        [Parameter(Mandatory = true, Position = 0, ParameterSetName = "ByConnectionString")]
        public string ConnectionString { get; set; }

        #endregion

        #region Time Paramenter Set

        /// <summary>
        /// Allows results for a selected time to be dislayed.
        /// </summary>
        [Parameter]
        public DateTime? TimePeriodFrom { get; set; }

        /// <summary>
        /// Allows results for a selected time period to be dislayed.
        /// </summary>
        [Parameter]
        public DateTime? TimePeriodTo { get; set; }

        #endregion

        #region Action Parameter Set

        /// <summary>
        /// Added to filter result set with the type of the log item
        /// </summary>
        [Parameter]
        [ValidateRange(LogItemType.Application, LogItemType.Worker)]
        public LogItemType? ItemType { get; set; }


        /// <summary>
        /// Added to filter result set with the name of the log item
        /// </summary>
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public String ItemName { get; set; }

        #endregion

        #region Account Paramenter Set

        /// <summary>
        /// Added to filter result set with the name of the administrator
        /// </summary>
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public String AccountName { get; set; }
        #endregion

        #endregion

        #region Override Methods

        /// <summary>
        /// Cmdlet and core model behavior implementation.
        /// </summary>
        protected override void BeginProcessingInternal()
        {
            // The DataLinkPath set supplies a connection string read from a file; the
            // ConnectionString set is used as passed.
            if (this.ParameterSetName == "ByFolderPath")
            {
                // read the config log from the db.udl
                using (StreamReader reader = File.OpenText(this.SessionState.Path.GetUnresolvedProviderPathFromPSPath(this.DataLinkPath)))
                {
                    // the connection string we want is actually on the 3rd line of the file
                    reader.ReadLine();
                    // The first two lines are skipped; a file with fewer than three lines leaves
                    // ConnectionString null.
                    reader.ReadLine();
                    this.ConnectionString = reader.ReadLine();
                }
            }
        }

        /// <summary>
        /// Processing for scenario records
        /// </summary>
        protected override void ProcessRecordInternal()
        {
            ConfigLogReportModel model = new ConfigLogReportModel();
            // All filters are passed as given; null values mean no filter for that field.
            model.GetConfigLogReport(this.ConnectionString, TimePeriodFrom, TimePeriodTo, ItemType, ItemName, AccountName);

            // Any errors that we encounter are to be dealt with in a common fashion accross 
            // all cmdlets. Calling the function CheckError defined in base cmdlet checks 
            // for any occurences of error while executing a cmdlet and based on the error(s)
            // accordingly writes them out to trace tool and writes out the error(s)
            if (CheckError(model.Errors))
                WriteObject(model.Items, true);
        }

        #endregion
    }
}
