/*
 * Records the versions, per-step timings and results of an upgrade, combines two such records into
 * one and writes the whole record to the log as a single JSON line. Merge treats its argument as
 * the earlier record and the current instance as the later one: start times, version and list
 * order come from the argument, end times from the instance. So the call reads
 * later.Merge(earlier). LogProgress serializes the full object graph, including the computed
 * durations.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using Obrotro.CloudServices.AgentFoundation.Common.Logging;

namespace Obrotro.CloudServices.AgentWatchDog.AutoUpdate;

public class UpgradeProgressTracker
{
    public VersionInfo Version { get; set; } = new();
    public TimingInfo Timings { get; set; } = new();
    public List<OperationTiming> UpgradeResult { get; set; } = new List<OperationTiming>();

    /// <summary>
    /// When other is null, the same instance is returned, not a copy. Dictionary timings are
    /// rebuilt with ToDictionary, which throws if both records hold the same key. Lists keep
    /// other's items first. Reboot and Lock take other's value unless it is null.
    /// </summary>
    public UpgradeProgressTracker Merge(UpgradeProgressTracker? other)
    {
        if (other == null)
        {
            return this;
        }
        
        // Version is taken wholly from other. InMaintenance and Total are stitched together: if
        // other started at 10:00 and this ended at 10:20, Total spans 20 minutes.
        UpgradeProgressTracker result = new()
        {
            Version = other.Version,
            Timings = new TimingInfo
            {
                Download = other.Timings.Download
                    .Concat(Timings.Download)
                    .ToDictionary(kvp => kvp.Key, kvp => kvp.Value),
                Verify = other.Timings.Verify.Concat(Timings.Verify).ToList(),
                Reboot = other.Timings.Reboot ?? Timings.Reboot,
                Uninstall = other.Timings.Uninstall
                    .Concat(Timings.Uninstall)
                    .ToDictionary(kvp => kvp.Key, kvp => kvp.Value),
                Install = other.Timings.Install
                    .Concat(Timings.Install)
                    .ToDictionary(kvp => kvp.Key, kvp => kvp.Value),
                Lock = other.Timings.Lock ?? Timings.Lock,
                InMaintenance = new OperationTiming
                {
                    Start = other.Timings.InMaintenance?.Start,
                    End = Timings.InMaintenance?.End
                },
                Total = new OperationTiming
                {
                    Start = other.Timings.Total?.Start,
                    End = Timings.Total?.End
                }
            },
            UpgradeResult = other.UpgradeResult.Concat(UpgradeResult).ToList()
        };
        
        return result;
    }

    public void LogProgress(ILogContext logContext)
    {
        // A serialization failure is logged as an error rather than thrown, so logging progress
        // cannot abort the caller.
        try
        {
            var jsonString = JsonSerializer.Serialize(this);
            logContext.Log.Information($"[UPGRADE_PROGRESS] {jsonString}");
        }
        catch (Exception ex)
        {
            logContext.Log.Error($"Failed to log upgrade progress: {ex}");
        }
    }

    public class VersionInfo
    {
        public Dictionary<string, string> Old { get; set; } = new();
        public Dictionary<string, string> New { get; set; } = new();
    }

    public class TimingInfo
    {
        public Dictionary<string, OperationTiming> Download { get; set; } = new();
        public List<OperationTiming> Verify { get; set; } = new();
        public OperationTiming? Reboot { get; set; }
        public Dictionary<string, PackageOperationTiming> Uninstall { get; set; } = new();
        public Dictionary<string, PackageOperationTiming> Install { get; set; } = new();
        public OperationTiming? Lock { get; set; }
        public OperationTiming? InMaintenance { get; set; }
        public OperationTiming? Total { get; set; }
    }

    public class OperationTiming
    {
        public string? Tag { get; set; }
        public DateTime? Start { get; set; }
        public DateTime? End { get; set; }
        /// <summary>
        /// This is null until both ends are set, and the cast truncates: Start 10:00:00.000 and End
        /// 10:00:01.5009 give 1500.
        /// </summary>
        public long? DurationInMs => End == null || Start == null ? null : (long)(End.Value - Start.Value).TotalMilliseconds;
    }

    public class PackageOperationTiming : OperationTiming
    {
        public string? UpgradeCode { get; set; }
        public string? PackageType { get; set; }
        public string? Version { get; set; }
    }
}
