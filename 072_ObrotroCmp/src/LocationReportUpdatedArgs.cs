/*
 * Event data that carries a newly received report to ReportUpdated handlers.
 */
using System;

namespace Obrotro.Cmp
{
    public class LocationReportUpdatedArgs<T>:EventArgs
    {
        /// <summary>
        /// The setter is internal, so only this assembly fills in the report, as GeoReportImp does
        /// for known locations.
        /// </summary>
        public T NewReport { get; internal set; }
    }
}
