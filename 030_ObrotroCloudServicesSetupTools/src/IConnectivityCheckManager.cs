using Obrotro.CloudServices.ConnectivityCheck;
using System;
using System.Threading.Tasks;

namespace Obrotro.CloudServices.SetupTools
{
    /// <summary>
    /// Runs connectivity checks
    /// </summary>
    public interface IConnectivityCheckManager
    {

        /// <summary>
        /// Initial set up connectivity checks
        /// </summary>
        /// <param name="eventAction"><see cref="Action{T1, T2, T3}"/> that registers an action per check completion</param>
        /// <param name="packetCapture">Packet capture boolean</param>
        /// <returns><see cref="Task"/> result true if all checks succeed, false otherwise</returns>
        Task<bool> InitialConnectivitychecks(Action<string, string, Task<ConnectivityCheckResult>> eventAction = null, bool packetCapture = false);

        /// <summary>
        /// Connectivity checks
        /// </summary>
        /// <param name="eventAction"><see cref="Action{T1, T2, T3}"/> that registers an action per check completion</param>
        /// <param name="packetCapture">Packet capture boolean</param>
        /// <returns>A task result true all checks succeed, false otherwise</returns>
        Task<bool> TestConnectivity(Action<string, string, Task<ConnectivityCheckResult>> eventAction = null, bool packetCapture = false);

        /// <summary>
        /// Gets a value indicating whether conncectivity checks have been run before 
        /// or not.
        /// </summary>
        bool HasBeenRun { get; set; }
    }
}
