/*
 * Connectivity results message for health data: Results holds one model per check, with provider,
 * version, name, target, label, success flag and description, but no severity or content list.
 */
using System;
using System.Collections.Generic;

namespace Obrotro.CloudServices.AgentFoundation.OnPremiseContracts.HealthData
{
    public class ConnectivityMessage : Message
    {
        public IEnumerable<ConnectivityResultModel> Results { get; set; }
    }

    public class ConnectivityResultModel
    {
        public string Provider { get; set; }
        public string Version { get; set; }
        public string Name { get; set; }
        public string Target { get; set; }
        public string Label { get; set; }
        public Boolean IsSuccess { get; set; }
        public string Description { get; set; }
    }
}
