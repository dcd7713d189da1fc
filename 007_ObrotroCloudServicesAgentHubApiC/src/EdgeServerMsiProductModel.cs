/*
 * Describes one product by code, name, version and publisher, with a bundle flag and an upgrade
 * Guid that is null when absent.
 */
using System;

namespace Obrotro.CloudServices.AgentHub.ApiClient
{
    public sealed class EdgeServerMsiProductModel
    {
        public string ProductCode { get; set; }
        public string ProductName { get; set; }
        public string ProductVersion { get; set; }
        public string Publisher { get; set; }
        public bool IsBundle { get; set; }
        public Guid? UpgradeCode { get; set; }
    }
}
