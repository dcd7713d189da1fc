using System.IO;

namespace Obrotro.CloudServices.AgentLogger.Core.Utilities
{
    internal static class SafeNativeMethods
    {
        /// <summary>
        /// Bytes free for this user on the disk that holds the folder.
        /// </summary>
        public static ulong GetDiskFreeSpace(DirectoryInfo directory)
        {
            return (ulong)new DriveInfo(directory.FullName).AvailableFreeSpace;
        }
    }
}
