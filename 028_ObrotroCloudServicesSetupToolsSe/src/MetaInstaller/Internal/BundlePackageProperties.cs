/*
 * Reads each WixPackageProperties element in the root's namespace into a record holding a package
 * id, a display name and two log path variable names. A "#loc." display name is resolved through
 * the engine's string variables.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace Obrotro.CloudServices.SetupTools.Setup.MetaInstaller.Internal
{
    /// <summary>
    /// Data class for the WixPackageProperties wix elemnts
    /// </summary>
    public sealed class BundlePackageProperties
    {
        public string Package { get; private set; }

        public string DisplayName { get; private set; }

        public string LogPathVariable { get; private set; }

        public string RollbackLogPathVariable { get; private set; }

        /// <summary>
        /// The query is deferred like BundleCondition.Load, so elements are parsed and missing
        /// attributes throw only when the caller enumerates.
        /// </summary>
        internal static IEnumerable<BundlePackageProperties> Load(BootstrapperApplication bootstrapper, XElement rootElement)
        {
            return from x in rootElement.Elements(XName.Get("WixPackageProperties", rootElement.Name.NamespaceName))
                   select new BundlePackageProperties(bootstrapper, x);
        }

        private BundlePackageProperties(BootstrapperApplication bootstrapper, XElement element)
        {
            // Package and DisplayName are required. When either log path variable attribute is
            // absent, it defaults to an empty string instead of throwing.
            this.Package = XmlHelper.GetAttributeValue(element, "Package");
            string attributeValue = XmlHelper.GetAttributeValue(element, "DisplayName");
            // E.g. DisplayName "#loc.Core" becomes the value of engine variable "#loc.Core" if
            // that is set, and otherwise stays "#loc.Core".
            this.DisplayName = ((attributeValue.StartsWith("#loc.", StringComparison.Ordinal) && bootstrapper.Engine.StringVariables.Contains(attributeValue)) ? bootstrapper.Engine.StringVariables[attributeValue] : attributeValue);
            this.LogPathVariable = XmlHelper.GetAttributeValue(element, "LogPathVariable", string.Empty);
            this.RollbackLogPathVariable = XmlHelper.GetAttributeValue(element, "RollbackLogPathVariable", string.Empty);
        }
    }
}
