/*
 * Reads a file's FileVersion string from its version resource; the value is null when the file has
 * none.
 */
namespace Obrotro.CloudServices.AgentFoundation.Common.FileSystemAbstractions
{
    using System.Diagnostics;

    public class FileVersionImpl : IFileVersion
    {
        public string GetFileVersion(string path)
        {
            return FileVersionInfo.GetVersionInfo(path).FileVersion;
        }
    }
}
