namespace Obrotro.CloudServices.SetupTools.Setup.UI.Pages.CustomerPage
{
    /// <summary>
    /// A resource location offered for selection: its id and display name.
    /// </summary>
    public sealed class LocationItem
    {
        public string Id { get; set; }

        public string Name { get; set; }
    }
}
