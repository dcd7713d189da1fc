/*
 * Finds MSI products that a bundle's packages should have removed but that are still registered,
 * and can retry their uninstall. The bundle's upgrade codes come from the injected retriever, and
 * each is resolved to the product codes now installed under it. The supplied product list is then
 * filtered to those codes, ignoring case. RemoveLeftoverMsis and RetrieveLeftoverMsis both do this
 * matching and reread the bundle on every call, but only RemoveLeftoverMsis runs an uninstall for
 * each match.
 */
namespace Obrotro.CloudServices.AutoUpdater.Core.Tools
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Obrotro.CloudServices.AgentFoundation.Common.Logging;
    using Obrotro.CloudServices.AgentFoundation.Common.Models;
    using Obrotro.CloudServices.AgentFoundation.Common.Registry;
    using Obrotro.CloudServices.AutoUpdater.Core.Interfaces;
    using Obrotro.CloudServices.WindowsInstaller.Bundle;
    using Obrotro.CloudServices.WindowsInstaller.Registry;

    public sealed class AutoUpdaterBundleMsiManager
    {
        private readonly string _bundleLocation;
        private readonly IEnumerable<MsiProduct> _msiProducts;
        private readonly ILogContext _logger;
        private readonly IBootstrapperInstallationManager _bootstrapperInstallationManager;
        private readonly IBundleCodeRetriever _bundleCodeRetriever;

        public AutoUpdaterBundleMsiManager(
            string bundleLocation,
            IEnumerable<MsiProduct> msiProducts,
            IBootstrapperInstallationManager bootstrapperInstallationManager,
            IBundleCodeRetriever bundleCodeRetriever,
            ILogContext logger)
        {
            this._bundleLocation = bundleLocation;
            this._msiProducts = msiProducts;
            this._logger = logger;
            this._bootstrapperInstallationManager = bootstrapperInstallationManager;
            this._bundleCodeRetriever = bundleCodeRetriever;
        }

        /// <summary>
        /// Returns true when nothing is left over or every uninstall exits with 0; any exception,
        /// including one from a malformed upgrade code, is logged and yields false.
        /// </summary>
        public bool RemoveLeftoverMsis()
        {
            try
            {
                var msiInfos = _bundleCodeRetriever.GetMsiInfoFromBundle(_bundleLocation);

                // Compute the list of product codes for the components that are still left behind
                var productCodesOfLeftoverComponents =
                    GetLeftoverComponentProductCodes(msiInfos.Select(uc => uc.UpgradeCode));

                // Retains only products with product code that's in productCodesOfLeftoverComponents
                // This means that the MSI is not uninstalled successfully, as the components are still left behind
                var leftoverMsis = _msiProducts.Where(p =>
                    productCodesOfLeftoverComponents.Any(c => string.Equals(c, p.ProductCode,
                        StringComparison.OrdinalIgnoreCase)));

                var allSucceeded = true;
                foreach (var msi in leftoverMsis)
                {
                    _logger.Log.Warning("Package was not uninstalled correctly: " + msi.ProductName);
                    _logger.Log.Warning("Retry uninstall package: " + msi.ProductName);
                    // Braces are trimmed so the command gets a bare code, e.g. "{ABC}" becomes
                    // "ABC".
                    var exitCode =
                        _bootstrapperInstallationManager.RunUninstallCommand(
                            msi.ProductCode.Trim(new[] { '{', '}' }));
                    _logger.Log.Warning($"Finished uninstalling package: {msi.ProductName} Exit Code: {exitCode}");
                    // A non-zero exit marks the whole call as failed, but the loop still retries
                    // the remaining products.
                    if (exitCode != 0)
                    {
                        allSucceeded = false;
                    }
                }

                return allSucceeded;
            }
            catch (Exception e)
            {
                _logger.Log.Error($"Failed to remove leftover Msis with exception: {e}");
                return false;
            }
        }

        public IEnumerable<MsiProduct> RetrieveLeftoverMsis()
        {
            var msiInfos = _bundleCodeRetriever.GetMsiInfoFromBundle(_bundleLocation);

            // Compute the list of product codes for the components that are still left behind
            var productCodesOfLeftoverComponents =
                GetLeftoverComponentProductCodes(msiInfos.Select(uc => uc.UpgradeCode));

            // Retains only products with product code that's in productCodesOfLeftoverComponents
            // This means that the MSI is not uninstalled successfully, as the components are still left behind
            var leftoverMsis = _msiProducts.Where(p =>
                productCodesOfLeftoverComponents.Any(c => string.Equals(c, p.ProductCode,
                    StringComparison.OrdinalIgnoreCase)));

            // The filter is deferred: _msiProducts is scanned when the caller enumerates, while
            // the leftover codes were already computed above.
            return leftoverMsis;
        }

        public int GetNumberOfMsisInBundle()
        {
            var msiInfos = _bundleCodeRetriever.GetMsiInfoFromBundle(_bundleLocation);
            // Counts the package entries returned by the retriever, without checking whether any
            // of them is installed.
            return msiInfos.Count();
        }

        private IEnumerable<string> GetLeftoverComponentProductCodes(IEnumerable<string> upgradeCodes)
        {
            var productCodes = new List<string>();
            foreach (var upgradeCode in upgradeCodes)
            {
                // Each upgrade code must be a GUID string; otherwise the constructor throws and no
                // codes are returned.
                var uc = new Guid(upgradeCode);
                var products = new ProductCodeHelper().GetProductCodes(uc);
                // Format "B" gives the braced form such as "{xxxxxxxx-xxxx-...}" in lowercase hex,
                // which the callers compare to product codes case-insensitively.
                productCodes.AddRange(products.Select(c => c.ToString("B")));
            }

            // The same product code can appear under two upgrade codes; callers only test
            // membership with Any, so duplicates change nothing.
            return productCodes;
        }
    }
}
