/*
 * Abstracts file enumeration so ProviderIdentity can search an install folder through an
 * implementation passed in from outside.
 */
using System.Collections.Generic;
using System.IO;

namespace Obrotro.CloudServices.AgentFoundation.OnPremiseCommon.Diagnostics.Helpers
{
    public interface IDirectory
    {
        IEnumerable<string> EnumerateFiles(string path, string searchPattern, SearchOption searchOption);
    }
}
