/*
 * Describes an upgrade: the expected bootstrapper, components and prerequisites versions, the
 * package details for each, a general Packages list, and the package kinds listed as
 * UpgradeReasons. It can also carry a failure reason or hold reason with an error message.
 */
using Obrotro.CloudServices.ApiModels.Validation;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Obrotro.CloudServices.AgentHub.Api.Messaging
{
    public sealed class UpgradeInformation
    {
        public string ExpectedBootstrapperVersion
        {
            get; set;
        }

        public string ExpectedComponentsVersion
        {
            get; set;
        }

        public string ExpectedPrerequisitesVersion
        {
            get; set;
        }

        /// <summary>
        /// StringEnumConverter writes the reason as its enum name; because the property is
        /// nullable, it serializes as null when unset.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public FailedUpgradeReason? FailedReason
        {
            get; set;
        }
        /// <summary>
        /// Unlike FailedReason, this enum is not nullable, so it always carries a value, which is
        /// the enum's default when never assigned.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public OnHoldReason HoldReason
        {
            get; set;
        }

        public string ErrorMessage
        {
            get; set;
        }

        public PackageInformation BootstrapperInformation
        {
            get; set;
        }

        public PackageInformation ComponentsInformation
        {
            get; set;
        }

        public PackageInformation PrerequisitesInformation
        {
            get; set;
        }

        public IList<PackageKind> UpgradeReasons
        {
            get; set;
        }

        public IList<PackageInformation> Packages
        {
            get; set;
        }
    }
}
