using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows;

namespace Obrotro.Cmp.Skinning
{
    /// <summary>
    /// Skin made of the BAML resource dictionaries compiled into a skin assembly, all of them or the one named by
    /// resourceName (e.g. "themes/dark.baml"). The assembly's BAML streams are read by a SkinBamlResolver in this
    /// AppDomain; AppDomainAssemblySkin overrides PreLoadResources and PostLoadResources to read them in a domain of
    /// its own.
    /// </summary>
    public class DirectAssemblySkin : Skin
    {
        private readonly AssemblyName skinAssemblyName;
        private readonly string bamlResourceName;

        public DirectAssemblySkin(string name, string assemblyPath)
            : this(name, assemblyPath, null)
        {
        }

        public DirectAssemblySkin(string name, AssemblyName fullName)
            : this(name, fullName, null)
        {
        }

        public DirectAssemblySkin(string name, string assemblyPath, string resourceName)
            : this(name, AssemblyName.GetAssemblyName(assemblyPath), resourceName)
        {
        }

        public DirectAssemblySkin(string name, AssemblyName fullName, string resourceName)
            : base(name)
        {
            if (fullName == null)
            {
                throw new ArgumentNullException("fullName");
            }

            this.skinAssemblyName = fullName;
            this.bamlResourceName = resourceName;
        }

        protected override void LoadResources()
        {
            ISkinBamlResolver resolver = PreLoadResources();
            try
            {
                List<Stream> bamls = string.IsNullOrEmpty(bamlResourceName)
                    ? resolver.GetSkinBamlStreams(skinAssemblyName)
                    : resolver.GetSkinBamlStreams(skinAssemblyName, bamlResourceName);

                foreach (Stream baml in bamls)
                {
                    Resources.Add(BamlHelper.LoadBaml<ResourceDictionary>(baml));
                }
            }
            finally
            {
                PostLoadResources();
            }
        }

        /// <summary>
        /// Returns the resolver that reads the skin assembly's BAML streams.
        /// </summary>
        protected virtual ISkinBamlResolver PreLoadResources()
        {
            return new SkinBamlResolver();
        }

        /// <summary>
        /// Runs after the streams are loaded, also when loading failed.
        /// </summary>
        protected virtual void PostLoadResources()
        {
        }
    }
}
