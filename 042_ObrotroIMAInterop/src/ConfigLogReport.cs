using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Data.Common;
using System.Data.SqlTypes;
using System.Data;
using Obrotro.Common.Commands;

namespace Obrotro.IMA.Interop
{
    /// <summary>
    /// Class is used to generate a report for the configuration logging
    /// </summary>
    
    class ConfigLogReport : IConfigLogReport
    {
        /// <summary>
        /// This methods is uses to generate a report for the configuration logging
        /// </summary>
        /// <param name="connectionString">Connection string</param>
        /// <param name="from">From Time</param>
        /// <param name="to">To Time</param>
        /// <param name="itemType">Item Type</param>
        /// <param name="itemName">Item Name</param>
        /// <param name="userName">User Name</param>
        /// <param name="errorMessages">List of error messages</param>
        /// <returns></returns>
        public DataSet Generate(string connectionString, DateTime from, DateTime to, int? itemType, string itemName, string userName, out IList<string> errorMessages)
        {
            // A null itemType leaves ObjectType at LogObjectType.NONE. A null or empty name leaves
            // ObjectName at "" and UserName at null.
            ConfigurationLogging reporter = new ConfigurationLogging();

            // Any int is cast as it is, including values with no matching LogObjectType member.
            if (itemType != null)
                reporter.ObjectType = (LogObjectType)itemType;
            if (!String.IsNullOrEmpty(itemName))
                reporter.ObjectName = itemName;
            if (!String.IsNullOrEmpty(userName))
                reporter.UserName = userName;

            DataSet ds = reporter.Generate(connectionString, from, to);
            // This is the reporter's own list, not a copy, so it holds whatever was logged during
            // Generate.
            errorMessages = reporter.ErrorMessages;
            return ds;
        }
    }
}
