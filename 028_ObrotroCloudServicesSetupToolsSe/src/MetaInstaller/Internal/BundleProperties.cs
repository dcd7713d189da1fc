/*
 * Reads the single WixBundleProperties element under the root into bundle-wide settings: id,
 * display name, upgrade code, log path variable, and the compressed and per-machine flags.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace Obrotro.CloudServices.SetupTools.Setup.MetaInstaller.Internal
{
    /// <summary>
    /// Data class for the WixBundleProperties wix elemnts
    /// </summary>
    public sealed class BundleProperties
    {
        public string Id { get; private set; }

        public string DisplayName { get; private set; }

        public string UpgradeCode { get; private set; }

        public string LogPathVariable { get; private set; }

        public bool Compressed { get; private set; }

        public bool PerMachine { get; private set; }

        internal static BundleProperties Load(BootstrapperApplication bootstrapper, XElement rootElement)
        {
            // Element returns null when there is no WixBundleProperties element; the constructor
            // then throws on its first attribute read.
            return new BundleProperties(bootstrapper, rootElement.Element(XName.Get("WixBundleProperties", rootElement.Name.NamespaceName)));
        }

        private BundleProperties(BootstrapperApplication bootstrapper, XElement element)
        {
            this.Id = XmlHelper.GetAttributeValue(element, "Id");
            // The engine's "#loc.ProductName" variable, filled from a localized String with Id
            // ProductName, takes precedence. The DisplayName attribute is read, and required, only
            // when that variable is absent.
            this.DisplayName = (bootstrapper.Engine.StringVariables.Contains("#loc.ProductName") ? bootstrapper.Engine.StringVariables["#loc.ProductName"] : XmlHelper.GetAttributeValue(element, "DisplayName"));
            this.UpgradeCode = XmlHelper.GetAttributeValue(element, "UpgradeCode");
            this.LogPathVariable = XmlHelper.GetAttributeValue(element, "LogPathVariable");
            // A flag is true only for "yes" in any letter case, e.g. "YES"; "no" or "true" give
            // false, and a missing attribute throws.
            this.Compressed = XmlHelper.GetAttributeValue(element, "Compressed").Equals("yes", StringComparison.OrdinalIgnoreCase);
            this.PerMachine = XmlHelper.GetAttributeValue(element, "PerMachine").Equals("yes", StringComparison.OrdinalIgnoreCase);
        }
    }
}
