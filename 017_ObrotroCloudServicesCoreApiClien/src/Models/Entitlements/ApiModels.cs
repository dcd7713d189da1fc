namespace Obrotro.CloudServices.Core.ApiClient.Models.Entitlements
{
    /// <summary>
    /// Request for an entitlement refresh. Take is an int, so it defaults to 0 when unset.
    /// </summary>
    public sealed class EntitlementRefreshRequestModel
    {
        /// <summary>
        /// Gets or sets the number of entitlement indices to take
        /// </summary>
        public int Take { get; set; }
    }

    /// <summary>
    /// Counts reported back by an entitlement refresh.
    /// </summary>
    public sealed class EntitlementRefreshResultModel
    {
        /// <summary>
        /// The number of hydrations updated
        /// </summary>
        public int HydrationsUpdated { get; set; }

        /// <summary>
        /// The number of indices updated
        /// </summary>
        public int IndicesUpdated { get; set; }
    }
}
