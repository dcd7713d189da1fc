namespace Obrotro.CloudServices.WindowsInstaller.Settings
{
    public sealed class Paths
    {
        /// <summary>
        /// Relative paths; the backup folder lies inside the download folder.
        /// </summary>
        public const string DownloadLocation = @"Obrotro\WorkspaceCloud\InstallExes";
        public const string BackupLocation = @"Obrotro\WorkspaceCloud\InstallExes\InstallExesBackup";
    }
}
