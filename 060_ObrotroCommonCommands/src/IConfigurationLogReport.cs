/*
 * Declares one report built from a connection string, a time range and optional filters.
 */
namespace Obrotro.Common.Commands
{
    using System;

    internal interface IConfigurationLogReport
    {
        ConfigurationLogReportData Generate(string connectionString, DateTime timeFrom, DateTime timeTo, int? itemType, string itemName, string userName);
    }
}
