using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net.NetworkInformation;
using Obrotro.CloudServices.AgentFoundation.Common.Logging;

namespace Obrotro.CloudServices.AgentSystem.Cache
{
    /// <summary>
    /// Facts about this machine that are read once and then reused: its drives, memory, network interfaces and
    /// processor instances.
    /// </summary>
    public sealed class AgentSystemCaches
    {
        public string DriveInfoKey => "DriveInfo";
        public string TotalMemoryKey => "TotalMemory";
        public string NetworkInterfaceKey => "NetworkInterface";
        public string ProcessorInstancesKey => "ProcessorInstances";

        public AgentSystemCache<IEnumerable<DriveInfo>> DriveInfo { get; } = new AgentSystemCache<IEnumerable<DriveInfo>>();
        public AgentSystemCache<string> TotalMemory { get; } = new AgentSystemCache<string>();
        public AgentSystemCache<IEnumerable<NetworkInterface>> NetworkInterface { get; } = new AgentSystemCache<IEnumerable<NetworkInterface>>();
        public AgentSystemCache<IEnumerable<string>> ProcessorInstances { get; } = new AgentSystemCache<IEnumerable<string>>();
    }

    /// <summary>
    /// Values by key, each retrieved on its first use and kept from then on.
    /// </summary>
    public sealed class AgentSystemCache<T>
    {
        private readonly ConcurrentDictionary<string, T> _values = new ConcurrentDictionary<string, T>();

        /// <summary>
        /// Gives the kept value, or retrieves, keeps and gives it. A failed retrieval is logged and thrown, and
        /// nothing is kept, so the next call tries again.
        /// </summary>
        public bool TryGetAndSet(string key, Func<string, T> retrieve, ILogContext logContext, out T value)
        {
            if (_values.TryGetValue(key, out value))
            {
                return true;
            }

            try
            {
                value = _values.GetOrAdd(key, retrieve);
                return true;
            }
            catch (Exception ex)
            {
                logContext?.Log.Error($"AgentSystemCache : Could not retrieve {key} : {ex.Message}");
                throw;
            }
        }
    }
}
