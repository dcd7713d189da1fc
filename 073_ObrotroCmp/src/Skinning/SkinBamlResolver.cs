/*
 * Finds the BAML entries inside the .resources blobs embedded in a skin assembly and returns their
 * streams. Deriving from MarshalByRefObject lets AppDomainAssemblySkin create it in another domain
 * and call it through a proxy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Resources;
using System.Reflection;

namespace Obrotro.Cmp.Skinning
{
    internal class SkinBamlResolver : MarshalByRefObject, ISkinBamlResolver
    {
        #region Implementation of ISkinBamlResolver

        List<Stream> ISkinBamlResolver.GetSkinBamlStreams(AssemblyName skinAssemblyName)
        {
            // An empty name means every BAML entry matches.
            return ((ISkinBamlResolver) this).GetSkinBamlStreams(skinAssemblyName, String.Empty);
        }

        List<Stream> ISkinBamlResolver.GetSkinBamlStreams(AssemblyName skinAssemblyName, string bamlResourceName)
        {
            List<Stream> bamls = new List<Stream>();

            // Loads the assembly into whichever domain this object lives in.
            Assembly ass = Assembly.Load(skinAssemblyName);

            string[] resources = ass.GetManifestResourceNames();
            foreach (string resourceName in resources)
            {
                ManifestResourceInfo info = ass.GetManifestResourceInfo(resourceName);
                // Skips resources stored in another assembly and reads each remaining one as a
                // .resources file.
                if (info.ResourceLocation != ResourceLocation.ContainedInAnotherAssembly)
                {
                    Stream stream = ass.GetManifestResourceStream(resourceName);
                    using (ResourceReader rr = new ResourceReader(stream))
                    {
                        foreach (DictionaryEntry pair in rr)
                        {
                            if (IsRelevantResource(pair, bamlResourceName))
                            {
                                bamls.Add(pair.Value as Stream);
                            }
                        }
                    }
                }
            }

            return bamls;
        }

        /// <summary>
        /// Matches keys ending in .baml, ignoring case, whose value is a Stream, with either no
        /// name given or an exact case-insensitive name match. For example, "Themes/Dark.baml"
        /// matches a request for "themes/dark.BAML".
        /// </summary>
        private bool IsRelevantResource(DictionaryEntry entry, string resourceName)
        {
            string key = entry.Key as string;
            string fileExt = Path.GetExtension(key);
            return fileExt.Equals(".baml", StringComparison.OrdinalIgnoreCase) &&
                   entry.Value is Stream && (String.IsNullOrEmpty(resourceName) ||
                                             resourceName.Equals(key, StringComparison.OrdinalIgnoreCase));
        }

        #endregion
    }
}
