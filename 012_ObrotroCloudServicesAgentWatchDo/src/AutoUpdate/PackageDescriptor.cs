/*
 * Holds one package's details, copied field by field from a PackageInformation in the constructor.
 * The upgrade entity reads this data to decide on and carry out an install. LocalPath is the only
 * property the constructor does not set.
 */
using Obrotro.CloudServices.AgentHub.ApiClient;
using Obrotro.CloudServices.AgentHub.ApiClient.Messaging;
using System.Collections.Generic;

namespace Obrotro.CloudServices.AgentWatchDog.AutoUpdate
{
    /// <summary>
    /// Package description 
    /// </summary>
    public class PackageDescriptor
    {
        public string Name { get; set; }
        public string UpgradeCode { get; set; }
        public string ExpectedVersion { get; set; }

        public string Location { get; set; }
        public string Signature { get; set; }
        public bool Mandatory { get; set; }

        public PackageType Type { get; set; }
        public PackageKind Kind { get; set; }

        public IList<AgentProcessModel> AgentProcessModels { get; set; }

        /// <summary>
        /// The constructor leaves this null, so it stays unset until something assigns it.
        /// </summary>
        public string LocalPath { get; set; }

        public PackageDescriptor(PackageInformation packageInformation)
        {
            this.Name = packageInformation.Name;
            this.UpgradeCode = packageInformation.UpgradeCode;
            this.Kind = packageInformation.Kind;
            this.Type = packageInformation.Type;

            this.ExpectedVersion = packageInformation.ExpectedVersion;
            this.Location = packageInformation.Location;
            this.Signature = packageInformation.Signature;
            this.Mandatory = packageInformation.Mandatory;
            // The list reference is assigned directly, so this descriptor and packageInformation
            // share the same list until AgentProcessModels is replaced.
            this.AgentProcessModels = packageInformation.AgentProcessModels;
        }

        public override string ToString()
        {
            return this.ExpectedVersion + " Location=" + this.Location;

        }
    }
}
