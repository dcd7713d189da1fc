using System;

namespace Obrotro.CloudServices.AgentHub.Api
{
    /// <summary>
    /// Represents the type of manifest; this is designed to map to some enumeration within MD.
    /// Since Windows and Unified connectors have completely different install strategies we need to know which
    /// type of manifest we're dealing with.
    /// </summary>
    /// <remarks>
    /// Converted to a string, the "version" portion of our manifest is formatted for the Obrotro MSP as
    /// Manifest_Type|Version_of_this_scheme|manifest_version
    /// e.g. 0|3|21.3.0.0 or 4|3|21.3.0.0
    /// This type must be considered extensible in the future, which why the Undefined giant member is there.
    /// </remarks>
    public enum ManifestType
    {
        // we cannot have UCIAP as the type, the versioning string of the manifest has this type number embedded in it as part of the manifest MSP
        // thus changing the type number will cause existing UCIAP customers to become stuck, not reading their versioning information and failing.
        // custom_actions.txt:ExecAfterMspSelection
        LegacyWindowsConnector = 0,
        WindowsConnector = 1,

        /// <summary>
        /// Kept so stored values 2 and 3 still deserialize.
        /// </summary>
        [Obsolete("All manifests are now ConnectorApplianceProvider")]
        UnifiedConnectorProvider = 2,
        [Obsolete("All manifests are now ConnectorApplianceProvider")]
        UnifiedConnectorImage = 3,
        // values 4 and upwards are for new UC appliances
        ConnectorApplianceProvider = 4,

        /// <summary>
        /// A "manifest" in the shape of a bundle, which describes the ENTIRE contents of an appliance by listing the components.
        /// Therefor the "existence" of a component in the bundle controls the lifespan of the appliance and creates or removes
        /// services inside the appliance as is appropriate for the contents
        /// </summary>
        ConnectorApplianceBundle = 5,

        /// <summary>
        /// Maximum value leaves room for new types below it.
        /// </summary>
        Undefined = Int32.MaxValue // temporary until Cloudbridge sends it
    }
}
