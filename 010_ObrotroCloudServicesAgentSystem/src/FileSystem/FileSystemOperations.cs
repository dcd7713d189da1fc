using System;
using System.IO;

namespace Obrotro.CloudServices.AgentSystem.FileSystem
{
    internal static class FileSystemOperations
    {
        /// <summary>
        /// A new, not yet existing folder beneath the temp folder.
        /// </summary>
        public static string GetTempDirectoryName()
        {
            return Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        }

        /// <summary>
        /// Copies the files of a folder into another, created if missing, and with copySubDirs its sub-folders too.
        /// Files present in the destination are overwritten.
        /// </summary>
        public static void DirectoryCopy(string sourceDirName, string destDirName, bool copySubDirs)
        {
            var directory = new DirectoryInfo(sourceDirName);
            if (!directory.Exists)
            {
                throw new DirectoryNotFoundException("Source directory does not exist or could not be found: " + sourceDirName);
            }

            Directory.CreateDirectory(destDirName);

            foreach (var file in directory.GetFiles())
            {
                file.CopyTo(Path.Combine(destDirName, file.Name), true);
            }

            if (copySubDirs)
            {
                foreach (var subDirectory in directory.GetDirectories())
                {
                    DirectoryCopy(subDirectory.FullName, Path.Combine(destDirName, subDirectory.Name), true);
                }
            }
        }
    }
}
