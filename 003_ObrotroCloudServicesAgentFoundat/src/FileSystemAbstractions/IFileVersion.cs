/*
 * Abstracts reading a file's version string from its path.
 */
namespace Obrotro.CloudServices.AgentFoundation.Common.FileSystemAbstractions
{
    public interface IFileVersion
    {
        string GetFileVersion(string path);
    }
}
