using System;
using System.Collections.Generic;

using System.Data;

namespace Obrotro.IMA.Interop
{
    /// <summary>
    /// Generates the configuration log report dataset.
    /// </summary>
    public interface IConfigLogReport
    {
        /// <summary>
        /// Generates the report dataset.
        /// </summary>
        /// <param name="connectionString">DSN-less configuration database connection string.</param>
        /// <param name="timeFrom">Lower bound on entry date.</param>
        /// <param name="timeTo">Upper bound on entry date.</param>
        /// <param name="itemType">Product item type, filter (null = don't filter).</param>
        /// <param name="itemName">Product item name, filter (null = don't filter).</param>
        /// <param name="userName">User name, filter (null = don't filter).</param>
        /// <param name="errors">Returned with error messages if an error occurs.</param>
        /// <returns>The report dataset.</returns>
        DataSet Generate(string connectionString, DateTime timeFrom, DateTime timeTo, int? itemType, string itemName, string userName, out IList<string> errors);
    }
}
