/*
 * Groups the file, version and directory wrappers; each property access returns a new instance.
 */
namespace Obrotro.CloudServices.AgentFoundation.Common.FileSystemAbstractions
{
    public class FileSystem : IFileSystem
    {
        public IFile File => new FileImpl();

        public IFileVersion FileVersion => new FileVersionImpl();

        public IDirectory Directory => new DirectoryImpl();
    }
}
