/*
 * Manages a Windows Performance Logs and Alerts data collector set described by a
 * PerformanceCounterDataCollector model, and turns the CSV log it writes into MetricData values.
 * The lifecycle methods each locate the set by the model's Name, act on it, log any exception as a
 * warning, return a bool and release the COM object in finally. CreateOrUpdateCounter commits the
 * set so the Query-based methods can find it. GetLatestHealthMetrics loads the CSV into the
 * model's DataRows on first use, restarts the collector when the file grows past 70% of its size
 * limit, and then derives a latest value and a windowed average for each counter.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

using CsvHelper;
using CsvHelper.Configuration;

using Obrotro.CloudServices.AgentFoundation.Common.Logging;
using Obrotro.CloudServices.AgentFoundation.Common.Models.HealthData;
using Obrotro.CloudServices.AgentSystem.Tools.HealthData.Models.PerformanceCounter;

using PlaLibrary;

namespace Obrotro.CloudServices.AgentSystem.Tools.HealthData
{
    /// <summary>
    /// Provides helper methods for working with 'pla' performance counters
    /// </summary>
    public sealed class PerformanceCounterHelper
    {
        /// <summary>
        /// The model supplies the set name, counter paths, CSV location and size limit, and caches
        /// the rows read from the log in its DataRows.
        /// </summary>
        public PerformanceCounterDataCollector PerformanceCounter { get; }

        /// <summary>
        /// Kept as uint because the hex literal exceeds the int range; DeleteCounter casts it
        /// unchecked to compare with Exception.HResult.
        /// </summary>
        private const uint DataCollectorNotFound = 0x80300002;
        private readonly IDataCollectorSet _dataCollectorSet;
        private readonly ILogContext _logContext;

        /// <summary>
        /// When no set is passed, each method creates a new DataCollectorSet for that call only and
        /// releases it afterwards, so no COM object is shared between calls.
        /// </summary>
        public PerformanceCounterHelper(PerformanceCounterDataCollector performanceCounter, ILogContext logContext, IDataCollectorSet dataCollectorSet = null)
        {
            PerformanceCounter = performanceCounter;
            _logContext = logContext;
            _dataCollectorSet = dataCollectorSet;
        }

        /// <summary>
        /// Checks to see if a 'pla' performance counter exists with the given name
        /// </summary>
        public bool CounterExists()
        {
            var dataCollectorSet = _dataCollectorSet ?? new DataCollectorSet();
            try
            {
                // this call will throw if the data collector set does not exist
                dataCollectorSet.Query(PerformanceCounter.Name, null);
                return true;
            }
            catch (Exception ex)
            {
                // Any exception, not only a missing set, is logged and reported as false.
                _logContext.Log.Warning($"PerformanceCounterHelper.CounterExists: Error: {ex}");
                return false;
            }
            finally
            {
                // Only real COM wrappers are released; a managed IDataCollectorSet such as a test
                // double is left alone.
                if (Marshal.IsComObject(dataCollectorSet))
                {
                    Marshal.ReleaseComObject(dataCollectorSet);
                }
            }
        }

        /// <summary>
        /// Checks to see if a 'pla' performance counter is running with the given name
        /// </summary>
        public bool CounterIsRunning()
        {
            var dataCollectorSet = _dataCollectorSet ?? new DataCollectorSet();
            try
            {
                dataCollectorSet.Query(PerformanceCounter.Name, null);
                // The set is queried first so Status reflects the named set; any state other than
                // plaRunning, or a failed query, yields false.
                return dataCollectorSet.Status == DataCollectorSetStatus.plaRunning;
            }
            catch (Exception ex)
            {
                _logContext.Log.Warning($"PerformanceCounterHelper.CounterIsRunning: Error: {ex}");
                return false;
            }
            finally
            {
                if (Marshal.IsComObject(dataCollectorSet))
                {
                    Marshal.ReleaseComObject(dataCollectorSet);
                }
            }
        }

        /// <summary>
        /// Creates the 'pla' performance counter task if it does not exist, else modifies the existing schedule
        /// Blocks until the schedule is written to the Task Scheduler
        /// </summary>
        public bool CreateOrUpdateCounter()
        {
            // No Query is needed here because Commit with plaCreateOrModify handles both a new and
            // an existing set.
            var dataCollectorSet = _dataCollectorSet ?? new DataCollectorSet();
            try
            {
                dataCollectorSet.DisplayName = PerformanceCounter.Name;
                // MaxLogSizeInMb is passed unchanged as the segment limit.
                dataCollectorSet.SegmentMaxSize = (uint)PerformanceCounter.MaxLogSizeInMb;
                // RootPath is the folder of CsvLogFile, e.g. C:\Logs for C:\Logs\cpu.csv.
                dataCollectorSet.RootPath = Path.GetDirectoryName(PerformanceCounter.CsvLogFile);

                //This is the data collector
                var dataCollectorXml = PerformanceCounter.ToDataCollectorXmlString();
                IValueMap unused;
                // The XML from ToDataCollectorXmlString supplies format, interval and counters;
                // the value map returned alongside the collector is not used.
                var dataCollector = dataCollectorSet.DataCollectors.CreateDataCollectorFromXml(dataCollectorXml, out unused);
                dataCollector.LatestOutputLocation = PerformanceCounter.CsvLogFile;
                // Only the bare file name is given, e.g. cpu for C:\Logs\cpu.csv.
                dataCollector.FileName = Path.GetFileNameWithoutExtension(PerformanceCounter.CsvLogFile);
                //this is important for circular to work
                dataCollector.FileNameFormat = AutoPathFormat.plaPattern;
                dataCollector.name = PerformanceCounter.Name;
                // Append, circular and overwrite are all enabled, together with the pattern file
                // name format set above.
                dataCollector.LogAppend = true;
                dataCollector.LogCircular = true;
                dataCollector.LogOverwrite = true;

                dataCollectorSet.DataCollectors.Add(dataCollector);

                //This will create a new one or modify an existing one
                dataCollectorSet.Commit(PerformanceCounter.Name, null, CommitMode.plaCreateOrModify);

                return true;
            }
            catch (Exception ex)
            {
                _logContext.Log.Warning($"PerformanceCounterHelper.CreateCounter: Error: {ex}");
                return false;
            }
            finally
            {
                if (Marshal.IsComObject(dataCollectorSet))
                {
                    Marshal.ReleaseComObject(dataCollectorSet);
                }
            }
        }

        /// <summary>
        /// Deletes the 'pla' performance counter by name
        /// </summary>
        public bool DeleteCounter()
        {
            var dataCollectorSet = _dataCollectorSet ?? new DataCollectorSet();
            try
            {
                // Delete acts on the set loaded by Query, so the query has to succeed first.
                dataCollectorSet.Query(PerformanceCounter.Name, null);
                dataCollectorSet.Delete();
            }
            catch (Exception ex)
            {
                _logContext.Log.Warning($"PerformanceCounterHelper.DeleteCounter: Error: {ex}");
                // A set that does not exist counts as already deleted, so only other HRESULTs
                // return false; the unchecked cast turns the uint constant into the same negative
                // int that HResult holds.
                if (unchecked((int)DataCollectorNotFound) != ex.HResult)
                {
                    return false;
                }
            }
            finally
            {
                if (Marshal.IsComObject(dataCollectorSet))
                {
                    Marshal.ReleaseComObject(dataCollectorSet);
                }
            }
            // Reached after a successful delete and after the not-found case.
            return true;
        }

        /// <summary>
        /// Starts the 'pla' performance counter by name
        /// </summary>
        public bool StartCounter()
        {
            var dataCollectorSet = _dataCollectorSet ?? new DataCollectorSet();
            try
            {
                dataCollectorSet.Query(PerformanceCounter.Name, null);
                // Passing true requests a synchronous start rather than returning immediately.
                dataCollectorSet.start(true);
                return true;
            }
            catch (Exception ex)
            {
                _logContext.Log.Warning($"PerformanceCounterHelper.StartCounter: Error: {ex}");
                return false;
            }
            finally
            {
                if (Marshal.IsComObject(dataCollectorSet))
                {
                    Marshal.ReleaseComObject(dataCollectorSet);
                }
            }
        }

        /// <summary>
        /// Stops the 'pla' performance counter by name
        /// </summary>
        public bool StopCounter()
        {
            var dataCollectorSet = _dataCollectorSet ?? new DataCollectorSet();
            try
            {
                dataCollectorSet.Query(PerformanceCounter.Name, null);
                // Passing true requests a synchronous stop.
                dataCollectorSet.Stop(true);
                return true;
            }
            catch (Exception ex)
            {
                _logContext.Log.Warning($"PerformanceCounterHelper.StopCounter: Error: {ex}");
                return false;
            }
            finally
            {
                if (Marshal.IsComObject(dataCollectorSet))
                {
                    Marshal.ReleaseComObject(dataCollectorSet);
                }
            }
        }

        /// <summary>
        /// Reads performance counter data from the current log file, and populates the underlying model with the data
        /// </summary>
        private bool ReadPerformanceCounterDataFromLogFile()
        {
            try
            {
                // A missing log file returns false without logging, and GetLatestHealthMetrics
                // then returns an empty list.
                if (File.Exists(PerformanceCounter.CsvLogFile))
                {
                    List<PerformanceCounterDataRow> data;
                    // FileShare.ReadWrite allows the file to be opened while it is still open for
                    // writing elsewhere.
                    using (var fileStream = File.Open(PerformanceCounter.CsvLogFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    {
                        var csv = new CsvReader(new StreamReader(fileStream));
                        // The first row is consumed as the header so its column names can be
                        // passed to PerformanceCounterCsvMap before any record is read.
                        csv.Read();
                        csv.ReadHeader();
                        var headers = csv.Context.HeaderRecord;

                        csv.Configuration.RegisterClassMap(new PerformanceCounterCsvMap(PerformanceCounter, headers, _logContext));

                        // ToList reads every record while the stream is open; GetRecords is lazy
                        // and would be enumerated after the using block otherwise.
                        data = csv.GetRecords<PerformanceCounterDataRow>().ToList();
                    }
                    PerformanceCounter.DataRows = data;
                    // After each load, the file size is checked against 70% of MaxLogSizeInMb.
                    ResetCounterAtPercent(.7);
                    return true;
                }
            }
            catch (Exception ex)
            {
                _logContext.Log.Warning($"PerformanceCounterHelper.LoadLogData: Error: {ex}");
            }
            return false;
        }

        public IEnumerable<MetricData> GetLatestHealthMetrics(TimeSpan timeInterval)
        {
            // Rows are loaded only while DataRows is null; later calls reuse the cached rows and
            // do not re-read the file.
            if (PerformanceCounter.DataRows == null)
            {
                if (!ReadPerformanceCounterDataFromLogFile())
                {
                    //return an empty list if we don't have data
                    return new List<MetricData>();
                }
            }

            // The result is a lazy query, so values are computed when the caller enumerates it,
            // one MetricData per configured counter; Identifier is the lower-case MetricDataType,
            // or null when that is null.
            return PerformanceCounter.Counters.Select(st => new MetricData
            {
                Identifier = PerformanceCounter.MetricDataType?.ToLowerInvariant(),
                Type = PerformanceCounter.MetricDataType,
                SubType = st.CounterPath,
                LiveData = GetLatestData(st),
                SampledAverageData = GetRollingAverageData(st, timeInterval),
                MaxValue = st.MaxValue
            });
        }

        private SampledAverageDataPoint GetRollingAverageData(PerformanceCounter st, TimeSpan timeInterval)
        {
            // Row times are compared with UtcNow. With a 5-minute interval at 12:00, rows at 11:56
            // and 11:58 are kept and 11:54 is not, giving StartTimeStamp 11:56 and EndTimeStamp
            // 11:58.
            var datapoints = PerformanceCounter.DataRows.Where(dr => dr.Time > DateTime.UtcNow.Subtract(timeInterval)).ToList();
            // Contains is a substring match, so a stored path that wraps the configured path, e.g.
            // one prefixed with a machine name, still matches; with no row in the window or no
            // matching point anywhere, null is returned.
            if (datapoints.Any() && PerformanceCounter.DataRows.Any(d => d.DataPoints.Any(dp => dp.CounterPath.Contains(st.CounterPath))))
            {
                return new SampledAverageDataPoint
                {
                    StartTimeStamp = datapoints.Min(dr => dr.Time),
                    EndTimeStamp = datapoints.Max(dr => dr.Time),
                    Value = (float)datapoints.SelectMany(dr => dr.DataPoints.Where(dp => dp.CounterPath.Contains(st.CounterPath))).Average(dp => dp.Value)
                };
            }

            return null;
        }

        private LiveDataPoint GetLatestData(PerformanceCounter st)
        {
            // With no rows, DefaultIfEmpty makes TimeStamp DateTime.MinValue instead of throwing;
            // Value stays -1 when no data point is found.
            var ldp = new LiveDataPoint
            {
                TimeStamp = PerformanceCounter.DataRows.Select(dr => dr.Time).DefaultIfEmpty().Max(),
                Value = -1
            };

            // Only the newest row by time is searched, taking its last matching point; if that row
            // lacks the counter, Value stays -1 even when older rows have it.
            var value = PerformanceCounter.DataRows?.OrderBy(dr => dr.Time).LastOrDefault()?.DataPoints.LastOrDefault(dp => dp.CounterPath.Contains(st.CounterPath))?.Value;

            if (value.HasValue)
            {
                ldp.Value = (float)value.Value;
            }
            return ldp;
        }

        /// <summary>
        /// Resets the counter when its CSV reaches a certain percentage of its MaxLogSizeInMb
        /// </summary>
        /// <param name="percent">The percentage [0, 1.0]</param>
        private void ResetCounterAtPercent(double percent, IDataCollectorSet dataCollectorSet = null)
        {
            try
            {
                dataCollectorSet = dataCollectorSet ?? new DataCollectorSet();

                var fileInfo = new FileInfo(PerformanceCounter.CsvLogFile);
                // Bytes are divided by 1024 twice, so 78,643,200 bytes is 75 MB; with
                // MaxLogSizeInMb 100 and percent 0.7 the threshold is 70 MB and the collector is
                // restarted.
                var fileSizeMb = fileInfo.Length / 1024.0 / 1024.0;

                if (fileSizeMb > PerformanceCounter.MaxLogSizeInMb * percent)
                {
                    dataCollectorSet.Query(PerformanceCounter.Name, null);
                    // CounterIsRunning checks state through its own set object; the second check
                    // starts the collector when the stop took effect or it was not running.
                    if (CounterIsRunning())
                    {
                        dataCollectorSet.Stop(true);
                    }

                    if (!CounterIsRunning())
                    {
                        dataCollectorSet.start(true);
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are only logged, so a failed restart does not undo the rows already
                // stored in DataRows.
                _logContext.Log.Warning($"PerformanceCounterHelper.StopCounter: Error: {ex}");
            }
            finally
            {
                // The null check covers a failure before the set was assigned.
                if (dataCollectorSet != null && Marshal.IsComObject(dataCollectorSet))
                {
                    Marshal.ReleaseComObject(dataCollectorSet);
                }
            }
            
        }
    }
}
