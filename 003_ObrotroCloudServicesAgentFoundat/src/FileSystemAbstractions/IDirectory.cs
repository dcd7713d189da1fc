/*
 * Abstracts directory creation, file enumeration with a search option, existence checks and
 * deletion, so callers can swap in another implementation.
 */
using System.Collections.Generic;
using System.IO;

namespace Obrotro.CloudServices.AgentFoundation.Common.FileSystemAbstractions
{
    public interface IDirectory
    {
        DirectoryInfo CreateDirectory(string path);
        IEnumerable<string> EnumerateFiles(string path, string searchPath, SearchOption option);
        bool Exists(string path);
        void Delete(string path, bool recursive = false);
   }
}
