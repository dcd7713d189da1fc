namespace Obrotro.CloudServices.AgentHub.ApiClient
{
    using System.Collections.Generic;

    /// <summary>
    /// The connector release model.
    /// </summary>
    public sealed class ConnectorReleaseModel
    {
        /// <summary>
        /// Gets or sets the customer name.
        /// </summary>
        /// <value>The customer name.</value>
        public string CustomerName { get; set; }

        /// <summary>
        /// Gets or sets the release name.
        /// </summary>
        /// <value>The release name.</value>
        public string ReleaseName { get; set; }

        /// <summary>
        /// Gets or sets the originator.
        /// </summary>
        /// <value>The originator.</value>
        public string Originator { get; set; }

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        /// <value>The description.</value>
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets the name of the source branch.
        /// </summary>
        /// <value>The name of the source branch.</value>
        public string SourceBranchName { get; set; }

        /// <summary>
        /// Gets or sets the connector version.
        /// </summary>
        /// <value>The connector version.</value>
        public string ConnectorVersion { get; set; }

        /// <summary>
        /// Gets or sets the connector components version.
        /// </summary>
        /// <value>The connector components version.</value>
        public string ConnectorComponentsVersion { get; set; }

        /// <summary>
        /// Gets or sets the connector perequisites version (eg. .net).
        /// </summary>
        /// <value>connector perequisites version.</value>
        public string ConnectorPrerequisitesVersion { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [install perequisites/dependencies].
        /// </summary>
        /// <value><c>true</c> if [install perequisites]; otherwise, <c>false</c>.</value>
        public bool PrerequisitesMandatory { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [hot fix].
        /// </summary>
        /// <value><c>true</c> if [hot fix]; otherwise, <c>false</c>.</value>
        public bool HotFix { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is critical.
        /// </summary>
        /// <value><c>true</c> if this instance is critical; otherwise, <c>false</c>.</value>
        public bool IsCritical { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [maintenance override].
        /// </summary>
        /// <value><c>true</c> if [maintenance override]; otherwise, <c>false</c>.</value>
        public bool MaintenanceOverride { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [reboot before upgrade].
        /// </summary>
        /// <value><c>true</c> if [reboot before upgrade]; otherwise, <c>false</c>.</value>
        public bool RebootBeforeUpgrade { get; set; }
    }

    /// <summary>
    /// The list of connector releases.
    /// </summary>
    public sealed class ConnectorReleasesModel
    {
        /// <summary>
        /// Gets or sets the items.
        /// </summary>
        /// <value>The releases.</value>
        public IEnumerable<ConnectorReleaseModel> Items { get; set; }
    }

    /// <summary>
    /// Model for delete connector release.
    /// </summary>
    public sealed class DeleteConnectorReleaseModel
    {
        /// <summary>
        /// The customer name
        /// </summary>
        /// <value>The customer name.</value>
        public string CustomerName { get; set; }

        /// <summary>
        /// Gets or sets the release name.
        /// </summary>
        /// <value>The release name.</value>
        public string ReleaseName { get; set; }
    }
}
