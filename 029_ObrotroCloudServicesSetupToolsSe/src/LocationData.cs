/*
 * Mutable record of one location; ServiceHelper.GetLocations fills only id and name, leaving
 * ReadOnly false.
 */
namespace Obrotro.CloudServices.SetupTools.Setup.UI
{
    public sealed class LocationData
    {
        public string LocationId { get; set; }

        public string LocationName { get; set; }

        public bool ReadOnly { get; set; }
    }
}
