/*
 * Registers a new edge server with its GUID id, FQDN, role, Windows SID, location, current
 * version, install mode, connector type and an optional upgrade opt-out flag. Id and Fqdn are the
 * only required fields. The other strings are optional, but each one carries sanitize and format
 * attributes.
 */
using Obrotro.CloudServices.ApiModels.Sanitize;
using Obrotro.CloudServices.ApiModels.Validation;
using System.ComponentModel.DataAnnotations;

namespace Obrotro.CloudServices.AgentHub.Api
{
    public sealed class EdgeServerCreateModel
    {
        [Sanitize]
        [GuidDataType]
        [AntiXss]
        [Required(AllowEmptyStrings = false)]
        public string Id { get; set; }

        [Required(AllowEmptyStrings = false)]
        [Sanitize]
        [Identifier]
        public string Fqdn { get; set; }

        [Sanitize]
        [ShortString]
        [AntiXss]
        public string Role { get; set; }

        [Sanitize]
        [Identifier]
        public string WindowsSid { get; set; }

        [Sanitize]
        [Identifier, AntiXss]
        public string Location { get; set; }

        [Sanitize]
        [AntiXss]
        [VersionType]
        public string CurrentVersion { get; set; }

        /// <summary>
        /// A plain bool, so an omitted value reads as false.
        /// </summary>
        public bool AutomatedInstall { get; set; }

        /// <summary>
        /// The property is already an enum here, unlike the string status fields on the read
        /// models, yet it still carries the CustomEnum and Sanitize attributes.
        /// </summary>
        [Sanitize]
        [CustomEnum(typeof(ConnectorType))]
        public ConnectorType ConnectorType { get; set; }

        /// <summary>
        /// Nullable, so unlike AutomatedInstall it can stay unset as null instead of defaulting to
        /// false.
        /// </summary>
        public bool? DisableUpgrade { get; set; }

        internal static EdgeServerCreateModel Sample
        {
            get
            {
                return new EdgeServerCreateModel
                {
                    Id = "25892e17-80f6-415f-9c65-7395632f0223",
                    Fqdn = "acme.test.com",
                    Role = "UnifiedDefault",
                    Location = "123",
                    CurrentVersion = "1.1.0.0",
                    AutomatedInstall = true,
                    ConnectorType = ConnectorType.Windows,
                    DisableUpgrade = false
                };
            }
        }
    }
}
