/*
 * Describes the outcome of one connectivity check: which provider ran it, against what target,
 * whether it passed, its severity, and any messages in one or more languages.
 */
using System.Collections.Generic;

namespace Obrotro.CloudServices.ConnectivityCheck.Contracts.Models
{
    public class ConnectivityCheckResultModel
    {
        public string Provider { get; set; }
        public string Version { get; set; }
        public string Name { get; set; }
        public string Target { get; set; }
        public string Label { get; set; }
        public bool IsSuccess { get; set; }
        public string Description { get; set; }
        public Severity Severity { get; set; }
        public bool IsConnectivity { get; set; }
        public bool IsProviderConnectivity { get; set; }
        public IList<ConnectivityCheckContent> Content { get; set; }
    }
}
