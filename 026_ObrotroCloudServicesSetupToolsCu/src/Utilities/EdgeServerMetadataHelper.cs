/*
 * Supplies machine identity for edge server registration: a fully qualified domain name from the
 * host and domain names, and the Windows SID from the Active Directory helper.
 */
namespace Obrotro.CloudServices.SetupTools.CustomActions.Utilities
{
  using System;
  using System.Net;
  using System.Net.NetworkInformation;
  using Obrotro.CloudServices.AgentFoundation.Common.ActiveDirectory;
  using Obrotro.CloudServices.SetupTools.CustomActions.Interfaces;
  using Obrotro.CloudServices.SetupTools.Common;

  public sealed class EdgeServerMetadataHelper: IEdgeServerMetadataHelper
    {
      public string GetFqdn(ILog logger)
      {
        var domainName = IPGlobalProperties.GetIPGlobalProperties().DomainName;
        var hostName = Dns.GetHostName();
        // Host "edge01" with domain "corp.local" gives "edge01.corp.local"; a host name already
        // ending in the domain is kept unchanged.
        var fqdn = (!hostName.EndsWith(domainName)) ? (hostName + "." + domainName) : hostName;
        if (string.IsNullOrEmpty(fqdn))
        {
          logger.Write(LogEntryType.Error, "Register EdgeServer Failed: The edge server does not have a valid FQDN, please make sure it is added to a domain");
          throw new Exception("The Edge Server is not added to any domain");
        }
        return fqdn;
      }

      public string GetWindowsSid()
      {
        return ActiveDirectoryHelper.GetWindowsSid();
      }
    }
}
