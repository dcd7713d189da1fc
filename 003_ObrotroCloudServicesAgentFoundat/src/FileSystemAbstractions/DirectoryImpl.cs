/*
 * Forwards IDirectory calls to the static System.IO.Directory methods with no added logic.
 */
namespace Obrotro.CloudServices.AgentFoundation.Common.FileSystemAbstractions
{
    using System.Collections.Generic;
    using System.IO;

    public class DirectoryImpl : IDirectory
    {
        public DirectoryInfo CreateDirectory(string path)
        {
            return Directory.CreateDirectory(path: path);
        }

        public IEnumerable<string> EnumerateFiles(string path, string searchPath, SearchOption option)
        {
            // searchPath is passed as the search pattern, e.g. *.log.
            return Directory.EnumerateFiles(path: path, searchPattern: searchPath, searchOption: option);
        }

        public bool Exists(string path)
        {
            return Directory.Exists(path: path);
        }

        public void Delete(string path, bool recursive = false)
        {
            // With the default non-recursive delete, a non-empty directory makes Directory.Delete
            // throw IOException.
            Directory.Delete(path: path, recursive: recursive);
        }
    }
}
