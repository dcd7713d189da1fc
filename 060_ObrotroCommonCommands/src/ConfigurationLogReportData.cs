/*
 * Pairs a report DataSet with the error messages gathered while building it.
 */
namespace Obrotro.Common.Commands
{
    using System.Collections.Generic;
    using System.Data;

    internal class ConfigurationLogReportData
    {
        public DataSet Data { get; internal set; }

        public IList<string> Errors { get; internal set; }
    }
}
