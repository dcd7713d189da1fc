/*
 * Contract for reading MSI package details from the bundle file at the given path.
 */
using System.Collections.Generic;

namespace Obrotro.CloudServices.WindowsInstaller.Bundle
{
    public interface IBundleCodeRetriever
    {
        IEnumerable<BundleMsiInfo> GetMsiInfoFromBundle(string bundlePath);
    }
}
