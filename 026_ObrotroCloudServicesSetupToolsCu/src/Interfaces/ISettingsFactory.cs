/*
 * Creates settings carrying the edge server id and encrypted private key checked at uninstall.
 */
using System.Diagnostics.CodeAnalysis;
using Obrotro.CloudServices.AgentFoundation.Common.Registry;

namespace Obrotro.CloudServices.SetupTools.CustomActions.Interfaces
{
    public interface ISettingsFactory
    {
        ISettings CreateSettings();
    }
}
