/*
 * Holds one installed product's code, name, version, publisher and package name, plus a flag for
 * bundle entries.
 */
using System;

namespace Obrotro.CloudServices.AgentFoundation.Common.Models
{
    public sealed class MsiProduct
    {
        public string ProductCode { get; set; }

        public string ProductName { get; set; }

        public string ProductVersion { get; set; }

        public string Publisher { get; set; }

        public bool IsBundle { get; set; }

        /// <summary>
        /// Nullable, so an entry may carry no upgrade code.
        /// </summary>
        public Guid? UpgradeCode { get; set; }

        public string PackageName { get; set; }
    }
}
