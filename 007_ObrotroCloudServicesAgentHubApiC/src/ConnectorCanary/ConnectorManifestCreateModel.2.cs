using System.ComponentModel.DataAnnotations;

namespace Obrotro.CloudServices.AgentHub.ApiClient.ConnectorCanary
{
    /// <summary>
    /// Model for creating new manifest.
    /// </summary>
    public class ConnectorManifestCreateModel
    {
        /// <summary>
        /// Connector Manifest ID.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Url where msi package is downloaded.
        /// </summary>
        [Required(AllowEmptyStrings = false)]

        public string DownloadUrl { get; set; }

        /// <summary>
        /// MSI file SHA256 encrypted.
        /// </summary>
        [Required(AllowEmptyStrings = false)]
        public string DownloadHash { get; set; }

        /// <summary>
        /// MSI file size.
        /// </summary>
        [Required(AllowEmptyStrings = false)]
        public string DownloadSize { get; set; }

        /// <summary>
        /// MSI file version number.
        /// </summary>
        [Required(AllowEmptyStrings = false)]
        public string BuildVersion { get; set; }

        /// <summary>
        /// Canary Manifest State Info.
        /// </summary>
        [Required(AllowEmptyStrings = false)]
        public CanaryStateInfo CanaryStateInfo { get; set; } = new CanaryStateInfo();

        /// <summary>
        /// Is critical hotfix.
        /// </summary>
        public bool IsHotfix { get; set; }

        /// <summary>
        /// Returns new ConnectorManifestReleaseInfo with the correct data/type.
        /// </summary>
        /// <returns></returns>
        public ConnectorManifest ToConnectorManifest()
        {
            // IsHotfix != default is just IsHotfix. Every legacy field is set to an empty string
            // and the numeric versions to 0, so a created manifest never carries legacy data.
            // CanaryStateInfo is shared by reference with this model, not copied.
            return new ConnectorManifest
            {
                IsHotfix = IsHotfix != default,
                Id = Id,
                BuildVersion = BuildVersion,
                CanaryStateInfo = CanaryStateInfo,
                DownloadHash = DownloadHash,
                DownloadSize = DownloadSize,
                DownloadUrl = DownloadUrl,
                IsCriticalInstance = false,
                LegacyCanarytState = string.Empty,
                LegacyDownloadHash = string.Empty,
                LegacyDownloadUrl = string.Empty,
                LegacyLatestRollout = string.Empty,
                LegacyVersionNum = string.Empty,
                LegacyVersionString = string.Empty,
                MinimumVersion = 0,
                VersionNum = 0
            };
        }
    }
}
