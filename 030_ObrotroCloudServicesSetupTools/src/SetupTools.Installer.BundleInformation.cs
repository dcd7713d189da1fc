using System;

namespace Obrotro.CloudServices.SetupTools
{
    /// <summary>
    /// Provides a set of properties representing information about a setup bundle.
    /// </summary>
    public sealed class BundleInformation
    {
        /// <summary>
        /// Gets or sets a value identifying the setup bundle.
        /// </summary>
        public BundleId Id { get; set; }

        /// <summary>
        /// Gets or sets an upgrade code associated with the setup bundle.
        /// </summary>
        public string UpgradeCode { get; set; }

        /// <summary>
        /// Gets or sets the version of the setup bundle.
        /// </summary>
        public Version Version { get; set; }
    }
}
