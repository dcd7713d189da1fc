/*
 * One maintenance run: its created, scheduled, start and end times, its duration, from and to
 * strings, an override string and its status.
 */
#nullable disable
namespace Obrotro.CloudServices.AgentHub.ApiClient.Maintenance;

using System;

public sealed class MaintenanceHistoryModel
{
    public DateTime? CreatedOn { get; set; }

    public DateTime ScheduledStart { get; set; }

    public DateTime? Start { get; set; }

    public DateTime? End { get; set; }

    public TimeSpan? Duration { get; set; }

    public string From { get; set; }

    public string To { get; set; }

    public string Override { get; set; }

    public MaintenanceHistoryStatus Status { get; set; }
}
