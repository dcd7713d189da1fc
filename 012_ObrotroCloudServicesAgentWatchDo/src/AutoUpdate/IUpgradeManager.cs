using Obrotro.CloudServices.WindowsInstaller.AutoUpdate;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Obrotro.CloudServices.AgentWatchDog.Core;

namespace Obrotro.CloudServices.AgentWatchDog.AutoUpdate
{
    /// <summary>
    /// Runs one upgrade over a whole package set and reports a single UpgradeResponse for it.
    /// </summary>
    interface IUpgradeManager
    {
        /// <summary>
        /// Give an Enumberable of Packages and perform a upgrade
        /// </summary>
        Task<UpgradeResponse> UpgradeAsync(IContext context, IEnumerable<PackageDescriptor> packages, CancellationToken cancellationToken);
    }
}
