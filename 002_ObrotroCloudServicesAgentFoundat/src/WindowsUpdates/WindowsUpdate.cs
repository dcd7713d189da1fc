namespace Obrotro.CloudServices.AgentFoundation.Common.Models.WindowsUpdates
{
    /// <summary>
    /// Structure of a Windows Update. 
    /// </summary>
    public sealed class WindowsUpdate : WindowsUpdateBase
    {
        /// <summary>
        /// Gets or sets KB Article Id.
        /// </summary>
        public string KBArticleIDs { get; set; }

        /// <summary>
        /// Gets or sets MSRC severity for the update .
        /// </summary>
        public string MsrcSeverity { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether update is downloaded.
        /// </summary>
        public bool IsDownloaded { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether update is present.
        /// </summary>
        public bool IsPresent { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether update requires Reboot.
        /// </summary>
        public bool RebootRequired { get; set; }
    }
}
