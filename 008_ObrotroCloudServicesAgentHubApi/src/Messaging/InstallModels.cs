/*
 * Groups what an install needs. InstallInformation bundles package descriptions for the
 * bootstrapper and components with a ConfigurationInformation block. Each PackageInformation gives
 * a package's name, upgrade code, expected version, location, signature, kind and type, and the
 * agent processes tied to it.
 */
using Obrotro.CloudServices.AgentHub.Api.Messaging;
using Obrotro.CloudServices.ApiModels.Validation;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Obrotro.CloudServices.AgentHub.Api.Messaging
{
    public sealed class InstallInformation
    {
        public PackageInformation BootstrapperInformation
        {
            get;
            set;
        }

        public PackageInformation ComponentsInformation
        {
            get;
            set;
        }

        public ConfigurationInformation ConfigurationInformation
        {
            get;
            set;
        }
    }

    public sealed class PackageInformation
    {
        public string Name
        {
            get;
            set;
        }

        public string UpgradeCode
        {
            get;
            set;
        }

        public string ExpectedVersion
        {
            get;
            set;
        }

        public string Location
        {
            get;
            set;
        }

        public string Signature
        {
            get;
            set;
        }

        /// <summary>
        /// Mandatory defaults to true, so a package whose JSON omits the field still counts as
        /// mandatory.
        /// </summary>
        public bool Mandatory { get; set; } = true;

        public PackageKind Kind { get; set; }

        public PackageType Type { get; set; }

        public List<AgentProcessModel> AgentProcessModels
        {
            get; set;
        }
    }
}
