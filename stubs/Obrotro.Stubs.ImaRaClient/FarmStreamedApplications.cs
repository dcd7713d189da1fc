// Stand-in for the streamed application subsystem (IRadeApp) of the XenApp farm behind the native
// remote access client: the accounts (DNs) allowed to run streamed applications offline, a farm
// setting that Get/Set-XAFarmConfiguration read and write, held in memory. Only those calls are
// served, declared as the product's IRadeApp (044) declares them.
using System;
using System.Linq;
using Obrotro.IMA;
using Obrotro.IMA.Framework;

namespace Obrotro.Stubs.ImaRaClient
{
    /// <summary>The calls of IRadeApp (Obrotro.IMA.SubSystems) that the farm serves.</summary>
    [SubSystemInterface(SubSystemId.RADEApp)]
    internal partial interface IFarmStreamedApplications
    {
        [EventHandler(19, Routing = EventRouting.Best)]
        IMAResult EnumerateOfflineUsers(out string[] dns);

        [EventHandler(21, Routing = EventRouting.Best)]
        IMAResult SetOfflineUsers(string[] dns);
    }

    internal sealed partial class StreamedApplicationService : SubSystem, IFarmStreamedApplications
    {
        private readonly object sync = new object();

        /// <summary>No account may work offline until an administrator allows it.</summary>
        private string[] offlineUsers = new string[0];

        public IMAResult EnumerateOfflineUsers(out string[] dns)
        {
            lock (this.sync)
                dns = this.offlineUsers.ToArray();
            return IMAResult.Success;
        }

        /// <summary>The list replaces the accounts allowed offline; each is an account DN.</summary>
        public IMAResult SetOfflineUsers(string[] dns)
        {
            if (dns.Any(String.IsNullOrEmpty))
                return IMAResult.InvalidArgument;
            lock (this.sync)
                this.offlineUsers = dns.Distinct(StringComparer.OrdinalIgnoreCase).ToArray();
            return IMAResult.Success;
        }
    }
}
