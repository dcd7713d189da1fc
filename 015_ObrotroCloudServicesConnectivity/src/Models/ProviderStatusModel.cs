/*
 * Holds provider registration and readiness state as plain settable properties, with no logic or
 * validation of its own.
 */
using System.Collections.Generic;

namespace Obrotro.CloudServices.ConnectivityCheck.Contracts.Models
{
    //DTO for providers registration and readiness status
    public class ProviderStatusModel
    {
        /// <summary>
        /// This stays null until a caller assigns it, and nothing here keeps it consistent with the
        /// separate health-check count below.
        /// </summary>
        public IList<string> ProvidersRegistered { get; set; }
        public uint ProvidersRegisteredForHealthChecksCount { get; set; }
        public bool InMaintenance { get; set; }
        public bool IsComponentsInstalled { get; set; }
        public bool ProvidersReady { get; set; }
    }
}
