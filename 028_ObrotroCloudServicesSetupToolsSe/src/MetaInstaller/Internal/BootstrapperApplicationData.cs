/*
 * Loads a bootstrapper's localized strings and bundle metadata from XML files in the directory of
 * the executing assembly. It exposes the bundle properties, the bundle conditions and a
 * per-package lookup. The constructor reads the base string file, overlays an optional
 * per-language file and copies every string into the engine's variables. It then parses the bundle
 * data file and writes everything it loaded to the trace log.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace Obrotro.CloudServices.SetupTools.Setup.MetaInstaller.Internal
{
    public sealed class BootstrapperApplicationData
    {
        public string BasePath { get; private set; }

        public BundleProperties Properties { get; private set; }

        public IList<BundleCondition> Conditions { get; private set; }

        private BootstrapperApplication Bootstrapper { get; set; }

        private IDictionary<string, string> LocalizedStringsMap { get; set; }

        private IDictionary<string, BundlePackageProperties> PackagePropertiesMap { get; set; }

        internal BootstrapperApplicationData(BootstrapperApplication bootstrapper)
        {
            Bootstrapper = bootstrapper;

            // The XML files are looked up beside the executing assembly; GetDirectoryName returns
            // null for a root path, which throws here.
            BasePath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            if (BasePath == null)
            {
                throw new InvalidOperationException();
            }

            // Order matters: LoadApplicationData resolves "#loc." references through engine
            // variables that LoadLocalizedStrings sets, so swapping these calls would leave
            // localized names unresolved.
            LoadLocalizedStrings();
            LoadApplicationData();

            // Entries are traced sorted by key because dictionary enumeration order is not
            // defined, which keeps the log output comparable between runs.
            foreach (KeyValuePair<string, string> pair in LocalizedStringsMap.OrderBy((KeyValuePair<string, string> x) => x.Key))
            {
                LocalTrace.WriteLine("LocalizedString: Id={0}, Value={1}", pair.Key, pair.Value);
            }
            LocalTrace.WriteLine("BundleProperties: DisplayName={0}, UpgradeCode={1}, LogPathVariable={2}, Compressed={3}, PerMachine={4}", Properties.DisplayName, Properties.UpgradeCode, Properties.LogPathVariable, Properties.Compressed, Properties.PerMachine);
            foreach (BundleCondition condition in Conditions)
            {
                LocalTrace.WriteLine("BundleCondition: Id={0}, Condition={1}, Message={2}", condition.Id, condition.Condition, condition.Message);
            }
            foreach (KeyValuePair<string, BundlePackageProperties> packageEntry in PackagePropertiesMap.OrderBy((KeyValuePair<string, BundlePackageProperties> x) => x.Key))
            {
                LocalTrace.WriteLine("PackageProperties: Package={0}, DisplayName={1}, LogPathVariable={2}, RollbackLogPathVariable={3}", packageEntry.Value.Package, packageEntry.Value.DisplayName, packageEntry.Value.LogPathVariable, packageEntry.Value.RollbackLogPathVariable);
            }
        }

        /// <summary>
        /// Returns null when no package has that id; the lookup ignores case because the map was
        /// built with OrdinalIgnoreCase.
        /// </summary>
        public BundlePackageProperties GetPackageProperties(string packageId)
        {
            BundlePackageProperties value;
            PackagePropertiesMap.TryGetValue(packageId, out value);
            return value;
        }

        private void LoadLocalizedStrings()
        {
            // A UserLanguageID that does not parse as an integer falls back to 1033.
            if (!int.TryParse(Bootstrapper.Engine.StringVariables["UserLanguageID"], out var result))
            {
                result = 1033;
            }

            // The base file is required and fills the map first. A language file, e.g.
            // "1031\LocalizedStrings.xml" for UserLanguageID 1031, is optional and overwrites
            // matching Ids, so untranslated strings keep their base text. For 1033 only the base
            // file is read.
            LocalizedStringsMap = new Dictionary<string, string>();
            LoadLocalizedStrings(Path.Combine(BasePath, "LocalizedStrings.xml"), required: true);
            if (result != 1033)
            {
                LoadLocalizedStrings(Path.Combine(BasePath, $"{result}\\LocalizedStrings.xml"), required: false);
            }

            foreach (KeyValuePair<string, string> localizedStrings in LocalizedStringsMap)
            {
                // Each string becomes the engine variable "#loc.<Id>", the form that bundle XML
                // attributes are matched against later.
                Bootstrapper.Engine.StringVariables["#loc." + localizedStrings.Key] = localizedStrings.Value;
            }
        }

        private void LoadLocalizedStrings(string fileName, bool required)
        {
            // A missing required file throws; a missing optional file leaves the map unchanged.
            if (!File.Exists(fileName))
            {
                if (required)
                {
                    throw new InvalidOperationException();
                }
                return;
            }

            XElement root = XDocument.Load(fileName).Root;
            if (root == null)
            {
                throw new InvalidOperationException();
            }

            // Only String elements in the root's namespace are read; each needs an Id attribute or
            // XmlHelper throws, and a repeated Id keeps its last value.
            foreach (var item in root.Elements(XName.Get("String", root.Name.NamespaceName)).Select(x => new { Id = XmlHelper.GetAttributeValue(x, "Id"), Value = x.Value }))
            {
                LocalizedStringsMap[item.Id] = item.Value;
            }
        }

        private void LoadApplicationData()
        {
            // This file is required, because XDocument.Load throws when it is absent.
            XDocument xDocument = XDocument.Load(Path.Combine(BasePath, "BootstrapperApplicationData.xml"));
            Properties = BundleProperties.Load(Bootstrapper, xDocument.Root);
            // ToList forces the lazy condition query here, so attribute errors surface during
            // construction; the result is read-only.
            Conditions = BundleCondition.Load(Bootstrapper, xDocument.Root).ToList().AsReadOnly();
            // Keys compare without regard to case, so two packages such as "Core" and "core"
            // collide and make ToDictionary throw.
            PackagePropertiesMap = (from x in BundlePackageProperties.Load(Bootstrapper, xDocument.Root)
                                    select x).ToDictionary((BundlePackageProperties x) => x.Package, StringComparer.OrdinalIgnoreCase);
        }
    }
}
