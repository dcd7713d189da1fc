/*
 * Implements IDirectory by handing file enumeration straight to System.IO.Directory, and is what
 * ProviderIdentity uses when no other IDirectory is supplied.
 */
using System.Collections.Generic;
using System.IO;

namespace Obrotro.CloudServices.AgentFoundation.OnPremiseCommon.Diagnostics.Helpers
{
    public class DirectoryWrapper : IDirectory
    {
        public IEnumerable<string> EnumerateFiles(string path, string searchPattern, SearchOption searchOption)
        {
            return Directory.EnumerateFiles(path, searchPattern, searchOption);
        }
    }
}
