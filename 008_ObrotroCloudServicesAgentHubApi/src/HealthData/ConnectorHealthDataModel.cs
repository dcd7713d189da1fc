/*
 * Health report sent from a connector. It nests metric, process, version and connectivity-check
 * data with identity, timing, location and type fields. The sample assembles the nested models'
 * own `Sample` values, so each read builds a fresh graph with a new `MessageId`.
 */
using Obrotro.CloudServices.ApiModels.Validation;
using System;
using System.Collections.Generic;

namespace Obrotro.CloudServices.AgentHub.Api.HealthData
{
    public sealed class ConnectorHealthDataModel
    {
        /// <summary>
        /// `EdgeServerId` is kept as a string but validated as GUID text by `GuidDataType`.
        /// </summary>
        [GuidDataType]
        public string EdgeServerId { get; set; }
        public Guid? MessageId { get; set; }
        /// <summary>
        /// Not set in the sample, so it stays 0 there. `ConnectorMachineTime`, `RequestDetail`,
        /// `Fqdn` and `Location` likewise stay null.
        /// </summary>
        public int MessageStalenessPeriod { get; set; }
        public IList<MetricDataModel> MetricData { get; set; }
        public IList<ProcessDataModel> ProcessData { get; set; }
        public HealthDataVersionModel VersionData { get; set; }
        /// <summary>
        /// Free-text version alongside the structured `VersionData`; nothing links the two.
        /// </summary>
        public string VersionInfo { get; set; }
        public bool IsConnected { get; set; }
        public DateTime? ConnectorMachineTime { get; set; }
        public HealthDataTypeModel HealthDataType { get; set; }
        /// <summary>
        /// A `double`; its unit is not stated anywhere, so check callers before relying on one.
        /// </summary>
        public double ConnectorMachineUTCTimeDiff { get; set; }
        public HealthDataConnectivityCheckResultsModel ConnectivityCheckResults { get; set; }
        public string ConnectorInstalledDirectory { get; set; }
        public string Fqdn { get; set; }
        public string Location { get; set; }
        public ConnectorType ConnectorType { get; set; }
        public RequestDetail RequestDetail { get; set; }

        internal static ConnectorHealthDataModel Sample => new ConnectorHealthDataModel
        {
            EdgeServerId = "25892e17-80f6-415f-9c65-7395632f0223",
            MessageId = Guid.NewGuid(),
            MetricData = new List<MetricDataModel>
            {
                MetricDataModel.Sample
            },
            ProcessData = new List<ProcessDataModel>
            {
                ProcessDataModel.Sample
            },
            ConnectivityCheckResults = HealthDataConnectivityCheckResultsModel.Sample,
            IsConnected = true,
            VersionData = HealthDataVersionModel.Sample,
            HealthDataType = HealthDataTypeModel.Metrics,
            ConnectorType = ConnectorType.Windows,
            VersionInfo = "0.0.0.1"
        };
    }
}
