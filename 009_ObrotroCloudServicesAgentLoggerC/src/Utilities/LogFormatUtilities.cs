/*
 * Formats a one-line header of space-separated key=value pairs from the edge server id, Fqdn, IP,
 * resource location id and customer name. Null values come out empty, and the trailing space lets
 * text follow directly.
 */
using Obrotro.CloudServices.AgentLogger.Common;

// ReSharper disable once CheckNamespace
namespace Obrotro.CloudServices.AgentLogger.Common.Utilities;

public static class LogFormatUtilities
{
    public static string GenerateLogHeader(ILoggingSettings headerSettings)
    {
        string header = "EdgeServerId={0} MachineName={1} MachineIP={2} ResourceLocationId={3} CustomerId={4} ";
        return string.Format(header,
                             headerSettings.RegistrySettings.EdgeServerId,
                             headerSettings.Fqdn,
                             headerSettings.Ip,
                             headerSettings.RegistrySettings.ResourceLocationId,
                             headerSettings.RegistrySettings.CustomerName);
    }
}
