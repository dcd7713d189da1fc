/*
 * Gives the name and version that MetricsGenerator stamps onto each health record.
 */
using System;

namespace Obrotro.CloudServices.AgentFoundation.OnPremiseCommon.Diagnostics
{
    public interface IProviderIdentity
    {
        string Name { get; }
        string Version { get; }
    }
}
