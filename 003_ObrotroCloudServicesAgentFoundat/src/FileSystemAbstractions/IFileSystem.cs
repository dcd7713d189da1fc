/*
 * Groups the file, file-version and directory abstractions behind one injectable object.
 */
namespace Obrotro.CloudServices.AgentFoundation.Common.FileSystemAbstractions
{
    public interface IFileSystem
    {
        IFile File { get; }

        IFileVersion FileVersion { get; }

        IDirectory Directory { get; }
    }
}
