/*
 * Returns the BAML streams embedded in a skin assembly, either all of them or only those matching
 * a resource name.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace Obrotro.Cmp.Skinning
{
    public interface ISkinBamlResolver
    {
        List<Stream> GetSkinBamlStreams(AssemblyName skinAssemblyName);

        List<Stream> GetSkinBamlStreams(AssemblyName skinAssemblyName, string resourceName);
    }
}
