/*
 * Checks a Windows Installer bundle against the products installed on the machine, and removes
 * MSIs left behind. IsBundleInstalled reads the MSI list from the bundle at the stored location
 * and matches each entry by upgrade code to the installed products passed to the constructor. It
 * skips entries whose install condition excludes the bundle's own tag. Every other entry needs an
 * installed version at least as high as the bundle's, compared under a mode chosen from the
 * package kind. RemoveLeftOverMsis reads the same bundle list, finds installed product codes for
 * each upgrade code and runs an uninstall for every one it finds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Obrotro.CloudServices.AgentFoundation.Common.Logging;
using Obrotro.CloudServices.AgentFoundation.Common.Models;
using Obrotro.CloudServices.AgentHub.ApiClient.Messaging;
using Obrotro.CloudServices.AgentWatchDog.AutoUpdate.Install;
using Obrotro.CloudServices.WindowsInstaller.Bundle;
using Obrotro.CloudServices.WindowsInstaller.Registry;
using Obrotro.CloudServices.WindowsInstaller.Tools;

namespace Obrotro.CloudServices.AgentWatchDog.Tools
{
    public sealed class BundleMsiManager
    {
        private readonly string _bundleLocation;
        /// <summary>
        /// Products installed on the machine, logged as the list from the VM. They are matched to
        /// bundle entries by upgrade code only, and FirstOrDefault takes the first match when
        /// several share a code.
        /// </summary>
        private readonly IEnumerable<MsiProduct> _msiProducts;
        private readonly ILogContext _logger;
        private readonly IInstallationManager _installationManager;
        private readonly IProductCodeHelper _productCodeHelper;
        private readonly IBundleCodeRetriever _bundleCodeRetriever;

        /// <summary>
        /// Upgrade codes, written without braces, that get the looser MajorMinorBuild comparison
        /// under the recovery package kinds; the comparison ignores case.
        /// </summary>
        private static readonly string[] InternalProvidersUpgradeCodes = new[]
        {
            "2068C218-6FEF-40D9-9476-ED49C82317E0",
            "B7B873C0-3935-479F-8743-6D6F69EB2F58",
            "6C456896-1681-4CF2-AFEC-7D37DFC4267C",
            "DA054F57-D617-4B5B-9E81-FBD395F28B36",
            "DB8E41FF-D7C0-458B-AD4A-CF0C05216703"
        };

        /// <summary>
        /// Stores the collaborators as given with no checks, so a null only shows up when a member
        /// that uses it runs.
        /// </summary>
        public BundleMsiManager(
            string bundleLocation,
            IEnumerable<MsiProduct> msiProducts,
            ILogContext logger,
            IInstallationManager installationManager,
            IProductCodeHelper productCodeHelper,
            IBundleCodeRetriever bundleCodeRetriever)
        {
            _bundleLocation = bundleLocation;
            _msiProducts = msiProducts;
            _logger = logger;
            _installationManager = installationManager;
            _productCodeHelper = productCodeHelper;
            _bundleCodeRetriever = bundleCodeRetriever;
        }

        public bool IsBundleInstalled(PackageKind packageKind)
        {
            _logger.Log.Information("IsBundleInstalled msi information retrieved from VM " + Environment.NewLine +
                                    string.Join(Environment.NewLine,
                                        _msiProducts.Select(msi => string.Format("{0} -> version={1} upgradeCode={2} productCode={3}",
                                            msi.ProductName,
                                            msi.ProductVersion,
                                            msi.UpgradeCode,
                                            msi.ProductCode))));

            // ToList reads the bundle once, so the same list is both logged and checked.
            var bundleMsis = _bundleCodeRetriever.GetMsiInfoFromBundle(_bundleLocation).ToList();

            _logger.Log.Information("IsBundleInstalled msi information retrieved from bundle " + _bundleLocation + " " + Environment.NewLine +
                                    string.Join(Environment.NewLine,
                                        bundleMsis.Select(msi => msi.ProductName + " -> version=" + msi.ProductVersion + " upgradeCode=" + msi.UpgradeCode
                                                                 + " productCode=" + msi.ProductCode)));

            return IsBundleInstalledInternal(bundleMsis, packageKind);
        }

        private bool IsBundleInstalledInternal(IList<BundleMsiInfo> bundleMsis, PackageKind packageKind)
        {
            // Starts true and is only ever cleared, so an empty bundle list, or one where every
            // entry is ignored, counts as installed. The loop continues after a failure so that
            // every mismatch gets logged.
            var isBundleInstalled = true;

            foreach (var msi in bundleMsis)
            {
                var msiProduct = _msiProducts.FirstOrDefault(m => GuidEquals(m.UpgradeCode, msi.UpgradeCode));

                // Ignored entries are skipped before the missing-product check, so an excluded MSI
                // that is absent from the machine does not fail the result.
                if (CheckIfMsiNeedsToBeIgnored(msi))
                    continue;

                if (msiProduct == null)
                {
                    _logger.Log.Error("IsBundleInstalledInternal error, Msi " + msi.ProductName + " do not exist");
                    isBundleInstalled = false;
                    continue;
                }

                VersionComparisonMode versionComparisonMode = CalculateVersionComparisonMode(packageKind, msi.UpgradeCode);

                // Passes when the installed version is greater than or equal to the bundle's
                // version under the chosen mode, so a newer installed MSI still counts as
                // installed.
                if (!VersionComparison.Compare(msiProduct.ProductVersion, msi.ProductVersion, versionComparisonMode, (a, b) => a >= b))
                {
                    _logger.Log.Error("IsBundleInstalledInternal error, " + msi.ProductName + " installed " + msiProduct.ProductVersion + " expected " + msi.ProductVersion);
                    isBundleInstalled = false;
                    continue;
                }

                _logger.Log.Information("IsBundleInstalledInternal ok " + msi.ProductName + " installed " + msiProduct.ProductVersion + " expected " + msi.ProductVersion);
            }

            return isBundleInstalled;
        }

        /// <summary>
        /// Full and delta packages always get MajorMinorBuild. Recovery kinds get it only for the
        /// listed upgrade codes, and ExactBuildMatch for every other code. Any other package kind
        /// gets ExactBuildMatch.
        /// </summary>
        private static VersionComparisonMode CalculateVersionComparisonMode(PackageKind packageKind, string upgradeCode)
        {
            switch (packageKind)
            {
                case PackageKind.FullPackage:
                case PackageKind.DeltaPackage:
                    return VersionComparisonMode.MajorMinorBuild;
                case PackageKind.RecoveryDpv:
                case PackageKind.RecoveryLpv:
                    // Braces are stripped so that "{2068C218-6FEF-40D9-9476-ED49C82317E0}" matches
                    // its list entry. A null code stays null, matches nothing and gets
                    // ExactBuildMatch.
                    upgradeCode = upgradeCode?.TrimStart('{').TrimEnd('}');
                    if (!InternalProvidersUpgradeCodes.Any(c => c.Equals(upgradeCode, StringComparison.OrdinalIgnoreCase)))
                        return VersionComparisonMode.ExactBuildMatch;
                    return VersionComparisonMode.MajorMinorBuild;
                default:
                    return VersionComparisonMode.ExactBuildMatch;
            }
        }

        private bool CheckIfMsiNeedsToBeIgnored(BundleMsiInfo msi)
        {
            // Only entries that carry both a tag and an install condition can be ignored.
            if (string.IsNullOrEmpty(msi.Tag) || string.IsNullOrEmpty(msi.InstallCondition))
                return false;

            _logger.Log.Information(msi.ProductName + " installCondition " + msi.InstallCondition + " Tag " + msi.Tag);

            // All spaces are removed so that spacing variants compare equal. For tag x, ' NOT (
            // WixBundleTag = "x" ) ' becomes 'NOT(WixBundleTag="x")', which matches when case is
            // ignored. Other whitespace, such as tabs, is left in place.
            string sanitizedCondition = msi.InstallCondition.Trim();
            while (sanitizedCondition.Contains(" "))
            {
                sanitizedCondition = sanitizedCondition.Replace(" ", string.Empty);
            }

            var ignoreMsi = sanitizedCondition.Equals("Not(WixBundleTag=\"" + msi.Tag + "\")", StringComparison.InvariantCultureIgnoreCase);
            if (ignoreMsi)
            {
                _logger.Log.Information("ignoring " + msi.ProductName + " installCondition " + msi.InstallCondition + " Tag " + msi.Tag + " " + sanitizedCondition);
            }
            return ignoreMsi;
        }

        /// <summary>
        /// Returns false when the installed code is missing or the bundle string does not parse.
        /// Guid.TryParse accepts the code with or without braces, so both forms compare by value.
        /// </summary>
        private static bool GuidEquals(Guid? guid1, string value2)
        {
            Guid guid2;
            if (guid1.HasValue && Guid.TryParse(value2, out guid2))
            {
                return guid1 == guid2;
            }

            return false;
        }

        public async Task<bool> RemoveLeftOverMsis(CancellationToken cancellation)
        {
            try
            {
                // The bundle list is enumerated once, inside
                // GetInstalledProductCodeFromUpgradeCodes.
                var bundleMsis = _bundleCodeRetriever.GetMsiInfoFromBundle(_bundleLocation);

                var installedProductsWithRelatedUpgradeCode = GetInstalledProductCodeFromUpgradeCodes(bundleMsis);
                // Finding nothing is only logged; the loop below then has no entries and the
                // method returns true.
                if (!installedProductsWithRelatedUpgradeCode.Values.SelectMany(x => x).Any())
                {
                    _logger.Log.Information("BundleMsiRemover.RemoveLeftoverMsis: No Msis found to remove.");
                }

                var uninstalledMsisSuccessfully = true;
                // Every bundle MSI still present by upgrade code is treated as left behind, and
                // each product code under it is uninstalled in turn. A non-zero exit code marks
                // failure, but the remaining uninstalls still run.
                foreach (var keyValuePair in installedProductsWithRelatedUpgradeCode)
                {
                    var package = keyValuePair.Key;
                    _logger.Log.Warning("Package was not uninstalled correctly: " + package.ProductName);
                    foreach (var productCode in keyValuePair.Value)
                    {
                        _logger.Log.Warning("Retry uninstall package: " + package.ProductName + " product code : " + productCode);
                        // The blocking uninstall runs on the thread pool. The token can only stop
                        // it from starting, not stop it once it runs.
                        var exitCode = await Task.Run(
                            () => _installationManager.RunUninstallCommand(package.ProductName, productCode, PackageType.Msi), cancellation).ConfigureAwait(false);

                        _logger.Log.Warning($"Finished uninstalling package: {package.ProductName} Exit Code: {exitCode}");
                        if (exitCode != 0)
                        {
                            uninstalledMsisSuccessfully = false;
                        }
                    }
                }
                return uninstalledMsisSuccessfully;
            }
            catch (Exception ex)
            {
                // Any exception ends the whole attempt and reports false, including a bundle
                // upgrade code that is not a valid GUID.
                _logger.Log.Error($"Failed to remove leftover Msis with exception: {ex}");
                return false;
            }
        }

        private IDictionary<BundleMsiInfo, IList<string>> GetInstalledProductCodeFromUpgradeCodes(IEnumerable<BundleMsiInfo> bundleMsiInfos)
        {
            var productCodeToUpgradeCodeDictionary = new Dictionary<BundleMsiInfo, IList<string>>();
            foreach (var bundleMsiInfo in bundleMsiInfos)
            {
                // new Guid throws on a null or malformed upgrade code, which aborts the whole
                // lookup.
                var upgradeCode = new Guid(bundleMsiInfo.UpgradeCode);
                var productCodes = _productCodeHelper.GetProductCodes(upgradeCode);
                // Only upgrade codes with installed products get a key. Product codes are stored
                // in "B" format, which is hyphenated digits in braces, and passed in that form to
                // the uninstall command.
                if (productCodes.Any())
                    productCodeToUpgradeCodeDictionary[bundleMsiInfo] = productCodes.Select(c => c.ToString("B")).ToList();
            }

            return productCodeToUpgradeCodeDictionary;
        }
    }
}
