/*
 * Opens a bundle file with BundleReader and, for each attached container whose path ends in
 * ".msi", opens that installer database and turns its property values into a BundleMsiInfo. The
 * method is a lazy iterator. The reader is created only when enumeration begins and is disposed
 * when enumeration ends or the enumerator is disposed. Each database stays open until the caller
 * asks for the next item.
 */
using System.Collections.Generic;
using Obrotro.CloudServices.AgentFoundation.Common.Logging;
using System.Linq;
using Microsoft.Deployment.WindowsInstaller.Linq;
using System.IO;

namespace Obrotro.CloudServices.WindowsInstaller.Bundle
{
    public sealed class BundleCodeRetriever : IBundleCodeRetriever
    {
        private readonly ILogContext _logContext;

        public BundleCodeRetriever(ILogContext logContext)
        {
            _logContext = logContext;
        }

        public IEnumerable<BundleMsiInfo> GetMsiInfoFromBundle(string bundlePath)
        {
            using (var bundleReader = new BundleReader(bundlePath, _logContext))
            {
                if (!bundleReader.ReadBundle())
                {
                    // A bundle that cannot be read yields an empty sequence instead of throwing.
                    yield break;
                }

                var containers = bundleReader.AttachedContainerFiles;
                // The extension test is an ordinal, case-sensitive string compare, so a container
                // ending in ".MSI" is skipped.
                foreach (var container in containers.Where(p => Path.GetExtension(p.FilePath) == ".msi"))
                {
                    using (var msi = container.GetDatabase())
                    {
                        // If the database has no properties, every lookup below gives null. A
                        // property that is absent gives null for that field only, while Tag and
                        // InstallCondition fall back to an empty string.
                        var properties = msi.Properties?.AsEnumerable()?.ToList();
                        yield return new BundleMsiInfo()
                        {
                            Id = container.Id,
                            ProductName = properties?.FirstOrDefault(p => p.Property == "ProductName")?.Value,
                            UpgradeCode = properties?.FirstOrDefault(p => p.Property == "UpgradeCode")?.Value,
                            ProductVersion = properties?.FirstOrDefault(p => p.Property == "ProductVersion")?.Value,
                            ProductCode = properties?.FirstOrDefault(p => p.Property == "ProductCode")?.Value,
                            Tag = bundleReader.Tag ?? string.Empty,
                            InstallCondition = container.InstallCondition ?? string.Empty
                        };
                    }
                }
            }
        }
    }

    public sealed class BundleMsiInfo
    {
        public string Id { get; set; }
        public string ProductName { get; set; }
        public string UpgradeCode { get; set; }
        public string ProductVersion { get; set; }
        public string ProductCode { get; set; }
        public string Tag { get; set; }
        public string InstallCondition { get; set; }
    }
}
