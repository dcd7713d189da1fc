/*
 * An assembly skin that reads its BAML resources through a resolver created in a separate,
 * temporary AppDomain named after the skin, and unloads that domain afterwards.
 */
using System;
using System.Reflection;

namespace Obrotro.Cmp.Skinning
{
    public sealed class AppDomainAssemblySkin : DirectAssemblySkin
    {
        private AppDomain assemblySkinDomain;

        public AppDomainAssemblySkin(string name, string assemblyPath)
            : base(name, assemblyPath)
        {
        }

        public AppDomainAssemblySkin(string name, AssemblyName fullName)
            : base(name, fullName)
        {
        }

        public AppDomainAssemblySkin(string name, string assemblyPath, string resourceName)
            : base(name, assemblyPath, resourceName)
        {
        }

        public AppDomainAssemblySkin(string name, AssemblyName fullName, string resourceName)
            : base(name, fullName, resourceName)
        {
        }

        protected override ISkinBamlResolver PreLoadResources()
        {
            // The returned interface is a remoting proxy, because SkinBamlResolver derives from
            // MarshalByRefObject, so its assembly loads happen inside the new domain.
            assemblySkinDomain = AppDomain.CreateDomain(Name);

            return (ISkinBamlResolver)
                assemblySkinDomain.CreateInstanceAndUnwrap(Assembly.GetExecutingAssembly().FullName,
                                                           typeof(SkinBamlResolver).FullName);
        }

        protected override void PostLoadResources()
        {
            // The null check and the reset make repeated calls harmless and unload each domain
            // only once.
            if (assemblySkinDomain != null)
            {
                AppDomain.Unload(assemblySkinDomain);
                assemblySkinDomain = null;
            }

        }
    }
}
