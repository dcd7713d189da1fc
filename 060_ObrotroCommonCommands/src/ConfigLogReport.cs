/*
 * Builds a configuration log report by copying the optional filters onto a ConfigurationLogging
 * instance and running it over the date range. It returns the resulting rows together with the
 * error messages that run produced.
 */
using System;
using System.Linq;
using System.Data.SqlClient;

namespace Obrotro.Common.Commands
{
    internal class ConfigLogReport : IConfigurationLogReport
    {
        public ConfigurationLogReportData Generate(string connectionString,
            DateTime from, DateTime to,
            int? itemType, string itemName,
            string userName)
        {
            ConfigurationLogReportData data = new ConfigurationLogReportData();
            ConfigurationLogging process = new ConfigurationLogging();

            // itemType is cast straight to LogObjectType without checking that it is a defined
            // member. A null or empty filter leaves its property unset.
            if (itemType.HasValue)
            {
                process.ObjectType = (LogObjectType)itemType.Value;
            }

            if (!String.IsNullOrEmpty(itemName))
            {
                process.ObjectName = itemName;
            }

            if (!String.IsNullOrEmpty(userName))
            {
                process.UserName = userName;
            }

            data.Data = process.Generate(connectionString, from, to);
            // ErrorMessages is read after Generate, so it includes messages from this run.
            data.Errors = process.ErrorMessages;
            return data;
        }
    }
}
