namespace Obrotro.CloudServices.Core.ApiClient.Models.ResourceProviders
{
    /// <summary>
    /// ResourceProviderProfileCapability a that defines distinct capabilities of the
    /// resource provider that govern how it is used by services.
    /// </summary>
    public class ResourceProviderProfileCapability
    {
        ///Gets or sets a value indicating whether resource provider provides offerings.
        public bool? ProvidesOfferings { get; set; }

        ///Gets or sets a value indicating whether resource provider uses edge service.
        public bool? UsesEdgeService { get; set; }

        ///Gets or sets a value indicating whether resource provider uses uses identity.
        public bool? UsesIdentity { get; set; }

        ///Gets or sets a value indicating whether resource provider uses cloud library.
        public bool? CloudLibrary { get; set; }

        ///Gets or sets a value indicating whether resource provider extend service actions.
        public bool? ExtendsServiceActions { get; set; }

        ///Gets or sets a value indicating whether resource provider provides RBAC roles.
        public bool? ProvidesRbacRoles { get; set; }

        ///Gets or sets a value indicating whether resource provider has universal claims.
        public bool? UniversalClaims { get; set; }

        ///Gets or sets a value indicating whether resource provider provides feeds.
        public bool? ProvidesFeeds { get; set; }

        ///Gets or sets a value indicating whether resource provider provides connectors.
        public bool? ProvidesConnectors { get; set; }

        ///Gets or sets a value indicating whether resource provider provides authentication devices.
        public bool? ProvidesAuthenticationDevices { get; set; }

        /// <summary>
        /// If this property is not provided it maintains the original default behavior (true). 
        /// If this property set to false, only 5 product offerings will appear per provider.
        /// </summary>
        public bool? FullOfferingsDetails { get; set; }
    }
}
