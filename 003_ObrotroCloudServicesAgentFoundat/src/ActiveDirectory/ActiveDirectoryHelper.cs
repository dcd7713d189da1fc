/*
 * Looks up the domain computer account matching this machine's name and returns its security
 * identifier as a string. It finds the domain the computer is joined to, then searches that domain
 * for the account. Failures are traced and give an empty string.
 */
using System;
using System.Diagnostics;
using System.DirectoryServices.AccountManagement;
using System.DirectoryServices.ActiveDirectory;

namespace Obrotro.CloudServices.AgentFoundation.Common.ActiveDirectory
{
    public static class ActiveDirectoryHelper
    {
        public static string GetWindowsSid()
        {
            try
            {
                var computerName = Environment.MachineName;
                var adDomainName = Domain.GetComputerDomain().Name;
                var context = new PrincipalContext(ContextType.Domain, adDomainName);
                var computer = ComputerPrincipal.FindByIdentity(context, computerName);
                // When no matching account is found, the null-conditional makes this return null,
                // not an empty string.
                return computer?.Sid.Value;
            }
            catch (Exception ex)
            {
                Trace.TraceError($"Getting windows SID failed with {ex.Message}");
            }

            return string.Empty;
        }
    }
}
