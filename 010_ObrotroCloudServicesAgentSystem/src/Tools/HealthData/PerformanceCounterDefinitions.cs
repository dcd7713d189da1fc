/*
 * Builds the four collector definitions (disk, memory, processor, network) that the agent logs as
 * CSV files under a health-data folder in the machine temp directory, and deletes unwanted data
 * collector sets. GetDefaultPerformanceCounters resolves and creates the log folder first, then
 * each counter builder reads machine facts through the shared static SystemCaches, passing a
 * retrieve delegate to TryGetAndSet. Settings supply the sampling interval and maximum log size
 * for every collector. EnsureOnlyDefaultPerformanceCountersExist walks the data collector sets and
 * hands each one to DeleteIf, releasing COM objects in finally blocks.
 */
using Obrotro.CloudServices.AgentFoundation.Common.Logging;
using Obrotro.CloudServices.AgentFoundation.Common.Registry;
using Obrotro.CloudServices.AgentSystem.Cache;
using Obrotro.CloudServices.AgentSystem.Tools.HealthData.Models.PerformanceCounter;
using PlaLibrary;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using IO = System.IO;
using System.Globalization;

namespace Obrotro.CloudServices.AgentSystem.Tools.HealthData
{
    public static class PerformanceCounterDefinitions
    {
        /// <summary>
        /// One cache instance shared by every call in the process; the drive, memory, network and
        /// processor lookups all go through it.
        /// </summary>
        private static readonly AgentSystemCaches SystemCaches = new AgentSystemCaches();
        /// <summary>
        /// Returns the default list of PerformanceCounterDataCollector.
        /// The Logfile name for the PerformanceCounterDataCollector will be in the format [TypeOfMetricName.csv] and is stored in the "%Temp%\ObrotroLogs\CloudServicesHealthData" folder.
        /// </summary>
        public static List<PerformanceCounterDataCollector> GetDefaultPerformanceCounters(ISettings settings, ILogContext logContext)
        {
            // Resolving the folder first means a missing temp folder throws before any counter is
            // built.
            var healthDataLogsPath = GetHealthDataLogsPath();


            // Any cache wrapper below can throw KeyNotFoundException; it propagates out of this
            // initializer, so no partial list is returned.
            var list = new List<PerformanceCounterDataCollector>
                           {
                               GetHardDriveCounter(healthDataLogsPath,settings,logContext),
                               GetMemoryCounter(healthDataLogsPath,settings,logContext),
                               GetProcessorCounter(healthDataLogsPath,settings,logContext),
                               GetNetworkCounter(healthDataLogsPath,settings,logContext)
                           };
            return list;
        }

        public static void EnsureOnlyDefaultPerformanceCountersExist(ILogContext logContext, IDataCollectorSetCollection dcsCollection = null)
        {
            // When no collection is passed, a new one is created here; the finally block releases
            // it only if it is a COM object, so a non-COM implementation passed in is left alone.
            dcsCollection = dcsCollection ?? new DataCollectorSetCollection();

            try
            {

                // Loads the sets into the collection; the loop below enumerates what this call
                // loaded.
                dcsCollection.GetDataCollectorSets(null, null);
                foreach (var dcs in dcsCollection)
                {
                    var dataCollectorSet = dcs as IDataCollectorSet;
                    if (dataCollectorSet != null)
                    {
                        // A set is deleted when its name is non-empty, lacks the "CloudConnector"
                        // prefix and ends in "Memory" or "Processor". For example "LegacyMemory"
                        // is deleted, while "CloudConnectorMemory" and "OtherDisk" are kept. The
                        // default names built below all start with "CloudConnector", so they never
                        // match.
                        DeleteIf(dataCollectorSet, name => !string.IsNullOrEmpty(name) && !name.StartsWith("CloudConnector") && (name.EndsWith("Memory") || name.EndsWith("Processor")), logContext);
                    }
                }
            }
            catch (Exception exception) 
            {
                // Failures while loading or enumerating are logged, not rethrown; failures for a
                // single set are caught inside DeleteIf and do not end the loop.
                logContext.Log.Error($"Exception thrown querying performance counters {exception.GetBaseException()}");
            }
            finally
            {
                if(Marshal.IsComObject(dcsCollection))
                    Marshal.ReleaseComObject(dcsCollection);
            }
        }

        /// <summary>
        /// Evaluates the condition on the set's name and, if it matches, stops a running set before
        /// deleting it. Errors are logged only. With release left at true the set's COM object is
        /// released whether or not it was deleted, so the caller must not use it afterwards.
        /// </summary>
        private static void DeleteIf(IDataCollectorSet dataCollectorSet, Func<string, bool> condition, ILogContext logContext, bool release = true)
        {
            try
            {
                if (condition(dataCollectorSet.name))
                {
                    // A running set is stopped first, so Delete is only reached after Stop has
                    // been called.
                    if (dataCollectorSet.Status == DataCollectorSetStatus.plaRunning)
                        dataCollectorSet.Stop(true);

                    dataCollectorSet.Delete();
                }
            }
            catch (Exception exception)
            {
                logContext.Log.Error($"Exception thrown deleting performance counter {exception.GetBaseException()}");
            }
            finally
            {
                if (release && Marshal.IsComObject(dataCollectorSet))
                    Marshal.ReleaseComObject(dataCollectorSet);
            }

        }

        private static PerformanceCounterDataCollector GetHardDriveCounter(string healthDataLogsPath, ISettings settings, ILogContext logContext)
        {
           // ToList materializes the cached drive sequence once, so each drive is read a single
           // time while building counters.
           var drives = GetDrives(logContext).ToList();
           
            // MaxValue converts the drive size from bytes to megabytes: 107,374,182,400 bytes /
            // 1024 / 1024 = 102,400. The instance strips the backslash from the drive name, so
            // "C:\" becomes "C:".
            return new PerformanceCounterDataCollector
            {
                MetricDataType = "Disk",
                Name = "CloudConnectorDisk",
                Category = "LogicalDisk",
                Counters = drives.Select(d => new PerformanceCounter
                {
                    Category = "LogicalDisk",
                    CounterName = "Free Megabytes",
                    CounterInstance = d.Name.Replace("\\",string.Empty),
                    UnitName = "Megabytes",
                    MaxValue = d.TotalSize/1024f/1024f
                }).ToList(),
                Interval = TimeSpan.FromSeconds(settings.PerformanceCounterIntervalInSeconds),
                MaxLogSizeInMb =settings.HealthDataCollectorMaxFileSizeInMb,
                LogFileFormat = DataCollectorFileFormat.plaCsv,
                CsvLogFile = IO.Path.Combine(healthDataLogsPath, "Disk.csv"),
            };
        }

        private static PerformanceCounterDataCollector GetMemoryCounter(string healthDataLogsPath, ISettings settings, ILogContext logContext)
        {
            // total stays 0 when the cached value is null or whitespace; otherwise the string is
            // parsed with the invariant culture, matching how RetrieveTotalMemoryOfMachine
            // formatted it, e.g. "16384" gives 16384.
            float total = 0;
            var totalMemInMB = GetTotalMemory(logContext);
            if (!string.IsNullOrWhiteSpace(totalMemInMB))
                total = float.Parse(totalMemInMB, CultureInfo.InvariantCulture);

            return new PerformanceCounterDataCollector
            {
                MetricDataType = "Memory",
                Name = "CloudConnectorMemory",
                Category = "Memory",
                Counters = new List<PerformanceCounter>()
                {
                    new PerformanceCounter
                    {
                        // The memory category has a single counter with no instance name.
                        Category = "Memory",
                        CounterName = "Available MBytes",
                        UnitName = "Megabytes",
                        MaxValue = total
                    }
                },
                Interval = TimeSpan.FromSeconds(settings.PerformanceCounterIntervalInSeconds),
                MaxLogSizeInMb = settings.HealthDataCollectorMaxFileSizeInMb,
                LogFileFormat = DataCollectorFileFormat.plaCsv,
                CsvLogFile = IO.Path.Combine(healthDataLogsPath, "Memory.csv"),
            };
        }

        private static PerformanceCounterDataCollector GetNetworkCounter(string healthDataLogsPath, ISettings settings, ILogContext logContext)
        {
            var networkInterfaces = GetAllNetworkInterfaces(logContext).ToList();
            
            // MaxValue turns the interface speed from bits to bytes per second: 1,000,000,000 / 8
            // = 125,000,000. One counter is built per non-loopback interface.
            return new PerformanceCounterDataCollector
            {
                MetricDataType = "Network",
                Name = "CloudConnectorNetwork",
                Category = "Network Interface",
                Counters = networkInterfaces.Select(ni => new PerformanceCounter
                        {
                                Category = "Network Interface",
                                CounterName = "Bytes Total/sec",
                                CounterInstance = GetNetworkInstance(ni),
                                UnitName = "Bytes Per Second",
                                MaxValue = ni.Speed / 8f
                        }).ToList(),
                Interval = TimeSpan.FromSeconds(settings.PerformanceCounterIntervalInSeconds),
                MaxLogSizeInMb = settings.HealthDataCollectorMaxFileSizeInMb,
                LogFileFormat = DataCollectorFileFormat.plaCsv,
                CsvLogFile = IO.Path.Combine(healthDataLogsPath, "Network.csv"),
            };
        }

        private static PerformanceCounterDataCollector GetProcessorCounter(string healthDataLogsPath,ISettings settings, ILogContext logContext)
        {
            // ToList copies the cached sequence into a new list, so adding "_Total" does not
            // change the cached value. With 4 processors the instances are "0", "1", "2", "3" and
            // "_Total", giving five counters each capped at 100 percent.
            var cores = GetProcessorCount(logContext).ToList();
            cores.Add("_Total");

            return new PerformanceCounterDataCollector
            {
                MetricDataType = "Processor",
                Name = "CloudConnectorProcessor",
                Category = "Processor",
                Counters = cores.Select(pi => new PerformanceCounter
                {
                    Category = "Processor",
                    CounterName = "% Processor Time",
                    CounterInstance = pi,
                    UnitName = "Percent",
                    MaxValue = 100
                }).ToList(),
                Interval = TimeSpan.FromSeconds(settings.PerformanceCounterIntervalInSeconds),
                MaxLogSizeInMb = settings.HealthDataCollectorMaxFileSizeInMb,
                LogFileFormat = DataCollectorFileFormat.plaCsv,
                CsvLogFile = IO.Path.Combine(healthDataLogsPath, "Processor.csv"),
            };
        }

        /// <summary>
        /// Rewrites the adapter description into a counter instance name by replacing backslash,
        /// slash and "#" with "_" and round brackets with square ones; "Adapter (PCI) #2" becomes
        /// "Adapter [PCI] _2".
        /// </summary>
        private static string GetNetworkInstance(NetworkInterface ni)
        {
            return ni.Description.Replace("\\", "_")
                .Replace("/","_")
                .Replace("(", "[")
                .Replace(")", "]")
                .Replace("#", "_");
        }

        private static string GetHealthDataLogsPath()
        {
            // The relative part uses a literal backslash, giving
            // "<temp>\ObrotroLogs\CloudServicesHealthData".
            string basePath = IO.Path.Combine(GetSystemTempFolder(),"ObrotroLogs\\CloudServicesHealthData");

            if (!IO.Directory.Exists(basePath))
            {
                // CreateDirectory also creates the "ObrotroLogs" parent when it is missing.
                IO.Directory.CreateDirectory(basePath);
            }

            return basePath;
        }

        /// <summary>
        /// Tries, in order, the machine-level TEMP variable, the Windows folder plus "temp", and
        /// off Windows the process temp path; if none applies it throws.
        /// </summary>
        private static string GetSystemTempFolder()
        {
            // Get environment variable
            string temp = Environment.GetEnvironmentVariable("TEMP", EnvironmentVariableTarget.Machine);
            if (temp != null)
            {
                return temp;
            }

            // If env variable does not exist then move to system folder
            string systemRoot = Environment.GetFolderPath(Environment.SpecialFolder.Windows);
            if (!string.IsNullOrWhiteSpace(systemRoot))
            {
                // For example a Windows folder of "C:\Windows" yields "C:\Windows\temp".
                return IO.Path.Combine(systemRoot, "temp");
            }

            // Off Windows there is neither a machine TEMP nor a Windows folder; the temp folder stands for both.
            if (!OperatingSystem.IsWindows())
            {
                return IO.Path.GetTempPath();
            }

            // Did not find system temp folder.
            throw new Exception("Could not find system temp folder");
        }


        //Get Cached Windows Related Calculations--START

        private static IEnumerable<IO.DriveInfo> GetDrives(ILogContext logContext)
        {
            try
            {
                IEnumerable<IO.DriveInfo> drivesOfMachine;
                // The boolean result of TryGetAndSet is not checked; whatever the out value holds
                // is returned, and RetrieveDrivesOfMachine supplies it through the cache.
                SystemCaches.DriveInfo.TryGetAndSet(SystemCaches.DriveInfoKey, RetrieveDrivesOfMachine, logContext,
                    out drivesOfMachine);
                return drivesOfMachine;
            }
            catch (Exception ex)
            {
                // Any exception is rethrown as KeyNotFoundException, carrying the message of the
                // exception and of its inner exception in the new text.
                throw new KeyNotFoundException("Could not retrieve Drives from Cache:" + ex.Message + "." + ex.InnerException?.Message);
            }
        }

        private static IEnumerable<IO.DriveInfo> RetrieveDrivesOfMachine(string key)
        {
            // Only fixed drives are kept, so removable, network and optical drives get no counter;
            // the key argument is not used.
            return IO.DriveInfo.GetDrives().Where(d => d.DriveType == IO.DriveType.Fixed);
        }

        private static string GetTotalMemory(ILogContext logContext)
        {
            try
            {
                string totalMemoryOfMachine;
                // Same pattern as GetDrives: the cache is asked with its own key and
                // RetrieveTotalMemoryOfMachine as the retrieve delegate.
                SystemCaches.TotalMemory.TryGetAndSet(SystemCaches.TotalMemoryKey, RetrieveTotalMemoryOfMachine,
                    logContext, out totalMemoryOfMachine);
                return totalMemoryOfMachine;
            }
            catch (Exception ex)
            {
                throw new KeyNotFoundException("Could not retrieve Total Memory from Cache:" + ex.Message + "." + ex.InnerException?.Message);
            }
        }

        private static string RetrieveTotalMemoryOfMachine(string key)
        {
            // The helper's value is divided by 1024 twice and formatted with the invariant
            // culture, so GetMemoryCounter can parse it back regardless of the current culture.
            return (HealthDataHelper.GetMachineTotalMemory()/1024F/1024F)
                .ToString(CultureInfo.InvariantCulture);
        }

        private static IEnumerable<NetworkInterface> GetAllNetworkInterfaces(ILogContext logContext)
        {
            try
            {
                IEnumerable<NetworkInterface> networkInterfacesOfMachine;
                // The cached interface sequence is later enumerated by GetNetworkCounter to build
                // one counter per interface.
                SystemCaches.NetworkInterface.TryGetAndSet(SystemCaches.NetworkInterfaceKey,
                    RetrieveAllNetworkInterfacesOfMachine, logContext, out networkInterfacesOfMachine);
                return networkInterfacesOfMachine;
            }
            catch (Exception ex)
            {
                throw new KeyNotFoundException("Could not retrieve Network Interfaces from Cache:" + ex.Message + "." + ex.InnerException?.Message);
            }
        }

        private static IEnumerable<NetworkInterface> RetrieveAllNetworkInterfacesOfMachine(string key)
        {
            // Loopback interfaces are excluded; every other interface, whatever its state, is
            // returned.
            return NetworkInterface.GetAllNetworkInterfaces()
                     .Where(ni =>
                     (ni.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                     );
        }

        private static IEnumerable<string> GetProcessorCount(ILogContext logContext)
        {
            try
            {
                IEnumerable<string> processorInstancesOfMachine;
                // The cached instances are the per-processor names only; GetProcessorCounter
                // appends "_Total" to its own copy.
                SystemCaches.ProcessorInstances.TryGetAndSet(SystemCaches.ProcessorInstancesKey,
                    RetrieveProcessorCountOfMachine, logContext, out processorInstancesOfMachine);
                return processorInstancesOfMachine;
            }
            catch (Exception ex)
            {
                throw new KeyNotFoundException("Could not retrieve Processor Instances from Cache:" + ex.Message + "." + ex.InnerException?.Message);
            }
        }

        private static IEnumerable<string> RetrieveProcessorCountOfMachine(string key)
        {
            // Yields the processor indexes as strings, e.g. a ProcessorCount of 8 gives "0"
            // through "7".
            return Enumerable.Range(0, Environment.ProcessorCount).Select(s => $"{s}");
        }
        //Get Cached Windows Related Calculations--END
    }
}
