using System;

namespace Obrotro.CloudServices.SetupTools
{
    /// <summary>
    /// Provides a collection of properties representing information about a setup package.
    /// </summary>
    public sealed class PackageInformation
    {
        /// <summary>
        /// Gets or sets the package ID of the package.
        /// </summary>
        public PackageId Id { get; set; }

        /// <summary>
        /// Gets or sets the product code of the package.
        /// </summary>
        public string ProductCode { get; set; }

        /// <summary>
        /// Gets or sets the upgrade code of the package.
        /// </summary>
        public string UpgradeCode { get; set; }

        /// <summary>
        /// Gets or sets the location of the package on disk.
        /// </summary>
        public string Location { get; set; }

        /// <summary>
        /// Gets or sets the location of the package relative to the bundle on disk.
        /// </summary>
        public string LocationBase { get; set; }

        /// <summary>
        /// Gets or sets the product version of the package.
        /// </summary>
        public Version Version { get; set; }
    }
}
