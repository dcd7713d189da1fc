/*
 * Gathers one connector's health report: metrics, processes, version and maintenance state,
 * connectivity checks, machine clock details, install directory, location, connector type and
 * request detail.
 */
#nullable disable
namespace Obrotro.CloudServices.AgentHub.ApiClient.HealthData;

using System;
using System.Collections.Generic;

public sealed class ConnectorHealthDataModel
{
    public string EdgeServerId { get; set; }

    public Guid? MessageId { get; set; }

    public int MessageStalenessPeriod { get; set; }

    public IList<MetricDataModel> MetricData { get; set; }

    public IList<ProcessDataModel> ProcessData { get; set; }
    
    /// <summary>
    /// Structured version data sits beside the free-text VersionInfo string.
    /// </summary>
    public HealthDataVersionModel VersionData { get; set; }

    public string VersionInfo { get; set; }

    public bool IsConnected { get; set; }

    /// <summary>
    /// The nullable machine time is kept apart from the numeric UTC difference below.
    /// </summary>
    public DateTime? ConnectorMachineTime { get; set; }

    public HealthDataTypeModel HealthDataType { get; set; }

    public double ConnectorMachineUTCTimeDiff { get; set; }

    public HealthDataConnectivityCheckResultsModel ConnectivityCheckResults { get; set; }

    public string ConnectorInstalledDirectory { get; set; }

    public string Fqdn { get; set; }

    public string Location { get; set; }

    public ConnectorType ConnectorType { get; set; }

    public RequestDetail RequestDetail { get; set; }
}
