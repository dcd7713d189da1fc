/*
 * A skin loaded from one XAML resource dictionary compiled into a referenced assembly. It is
 * addressed by a relative component URI built from the assembly name, the version and, when the
 * assembly is strong-named, the public key token.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows;

namespace Obrotro.Cmp.Skinning
{
    public sealed class ReferencedAssemblySkin : Skin
    {
        /// <summary>
        /// The placeholders are the assembly name, the version, the key token (strong-named form
        /// only) and the XAML path inside the assembly.
        /// </summary>
        private const string TemplateReferenceStrongName =
            "{0};V{1};{2};component/{3}";
        private const string TemplateReference =
            "{0};V{1};component/{2}";

        private readonly Uri assemblyResourceUri;

        public ReferencedAssemblySkin(string name, Uri resourceUri)
            : base(name)
        {
            // Only relative URIs are accepted, as Application.LoadComponent expects.
            if (resourceUri.IsAbsoluteUri)
            {
                throw new ArgumentException("resourceUri");
            }

            assemblyResourceUri = resourceUri;
        }

        public ReferencedAssemblySkin(string name, Assembly skinAssembly, string xamlRelativePath)
            : base(name)
        {
            if (null == skinAssembly)
            {
                throw new ArgumentNullException("skinAssembly");
            }

            // An empty path also throws ArgumentNullException.
            if (string.IsNullOrEmpty(xamlRelativePath))
            {
                throw new ArgumentNullException("xamlRelativePath");
            }

            assemblyResourceUri = new Uri(BuildResourceReference(skinAssembly, xamlRelativePath),
                                          UriKind.Relative);
        }

        protected override void LoadResources()
        {
            ResourceDictionary rd = (ResourceDictionary)
                Application.LoadComponent(assemblyResourceUri);
            Resources.Add(rd);
        }

        public static string BuildResourceReference(Assembly assembly, string xamlRelativePath)
        {
            AssemblyName assemblyName = assembly.GetName();
            byte[] keyToken = assemblyName.GetPublicKeyToken();
            if (keyToken != null && keyToken.Length > 0)
            {
                string keyTokenStr = keyToken.Select(x => x.ToString("x2"))
                                             .Aggregate((x, y) => x + y);
                return string.Format(TemplateReferenceStrongName,
                    assemblyName.Name, assemblyName.Version.ToString(), keyTokenStr, xamlRelativePath);
            }

            return string.Format(TemplateReference,
                assemblyName.Name, assemblyName.Version.ToString(), xamlRelativePath);
        }
    }
}
