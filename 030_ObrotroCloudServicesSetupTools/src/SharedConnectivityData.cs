namespace Obrotro.CloudServices.SetupTools
{
    /// <summary>
    /// Flags shared by the setup pages and the connectivity check pages: which page the flow goes to next and the outcome of
    /// the last connectivity check.
    /// </summary>
    public sealed class SharedConnectivityData
    {
        public bool CheckStatus { get; set; }

        public bool ShowErrors { get; set; }

        public bool ShowResultDirectly { get; set; }

        public bool ConfigureProxy { get; set; }

        public bool AdvancedConnectivity { get; set; }

        public bool AuthPage { get; set; }

        public bool CustomerSelect { get; set; }
    }
}
