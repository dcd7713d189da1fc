using System;

namespace Obrotro.CloudServices.AgentHub.Api.Messaging
{
    public enum PackageKind
    {
        /// <summary>
        /// Implicit values 0 to 3.
        /// </summary>
        Prerequisites,
        Bootstrapper,
        Components,
        /// <summary>
        /// Sent for UCs only. Will not be sent if either one of <see cref="Prerequisites"/> or <see cref="Bootstrapper"/> hasn't been downloaded before this.
        /// </summary>
        Provider,
        /// <summary>
        /// Sentinel at maximum.
        /// </summary>
        Undefined = Int32.MaxValue
    }
}
