namespace Obrotro.CloudServices.SetupTools.Setup.UI
{
    /// <summary>
    /// Customer location data holding the location id and name
    /// </summary>
    public sealed class LocationData
    {
        /// <summary>
        /// Gets or sets the customer location id.
        /// </summary>
        public string LocationId { get; set; }

        /// <summary>
        /// Gets or sets the customer location name.
        /// </summary>
        public string LocationName { get; set; }
    }
}
