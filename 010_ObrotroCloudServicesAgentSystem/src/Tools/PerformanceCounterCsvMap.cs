using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using CsvHelper.Configuration;
using Obrotro.CloudServices.AgentFoundation.Common.Logging;
using Obrotro.CloudServices.AgentSystem.Tools.HealthData.Models.PerformanceCounter;

namespace Obrotro.CloudServices.AgentSystem.Tools
{
    /// <summary>
    /// Reads the rows of a performance counter log in the CSV form that data collector sets write: the first column
    /// is the sample time in UTC, e.g. "01/31/2024 13:45:10.123", the others one counter each, headed by its path
    /// with the machine name in front, e.g. "\\HOST\Memory\Available MBytes". Only the columns of the collector's
    /// counters are read; a blank or unreadable value leaves that data point out.
    /// </summary>
    public sealed class PerformanceCounterCsvMap : ClassMap<PerformanceCounterDataRow>
    {
        private static readonly string[] TimeFormats = { "MM/dd/yyyy HH:mm:ss.fff", "MM/dd/yyyy HH:mm:ss" };

        public PerformanceCounterCsvMap(PerformanceCounterDataCollector collector, string[] headers, ILogContext logContext)
        {
            headers = headers ?? new string[0];

            // Column index and header of each column that belongs to one of the collector's counters.
            var columns = headers
                .Select((header, index) => new { header, index })
                .Where(c => c.index > 0 && collector.Counters.Any(counter => c.header.Contains(counter.CounterPath)))
                .ToList();

            foreach (var counter in collector.Counters.Where(counter => !columns.Any(c => c.header.Contains(counter.CounterPath))))
            {
                logContext?.Log.Warning($"PerformanceCounterCsvMap : {collector.CsvLogFile} has no column for {counter.CounterPath}");
            }

            Map(m => m.Time).ConvertUsing(row => DateTime.ParseExact(row.GetField(0).Trim(), TimeFormats, CultureInfo.InvariantCulture,
                DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal));

            Map(m => m.DataPoints).ConvertUsing(row =>
            {
                var dataPoints = new List<PerformanceCounterDataPoint>();
                foreach (var column in columns)
                {
                    if (double.TryParse(row.GetField(column.index), NumberStyles.Float, CultureInfo.InvariantCulture, out var value))
                    {
                        dataPoints.Add(new PerformanceCounterDataPoint { CounterPath = column.header, Value = value });
                    }
                }

                return (IEnumerable<PerformanceCounterDataPoint>)dataPoints;
            });
        }
    }
}
