/*
 * Adapts an IMAClient to the IImaSystem interface, turning its return values into out parameters
 * with an IMAResult status. Most methods pass the client's result through and report success, so
 * failures in those calls surface as exceptions. EnumerateZoneHosts alone turns an IMAException
 * into its result code. GetObrotroAdminType instead calls the native admin check through
 * UnsafeNativeMethods, using an unmanaged buffer.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace Obrotro.IMA.Interop
{
    internal class ImaSystemProxy : IImaSystem
    {
        public ImaSystemProxy(IMAClient imaClient)
        {
            this.ImaClient = imaClient;
        }

        private IMAClient ImaClient { get; set; }

        public IMAResult GetObrotroAdminType(out uint userType, out uint[] privs)
        {
            // The buffer capacity passed to the native call, counted in four-byte entries.
            const uint mississPrivilegeCount = 1024;

            uint privilegeCount;
            // Four bytes per entry, so 1024 entries take 4096 bytes; the finally block frees the
            // buffer on every path, including exceptions.
            IntPtr privilegesPtr = Marshal.AllocHGlobal((int) (4 * mississPrivilegeCount));

            try
            {
                privs = null;
                
                IMAResult rc = new IMAResult(
                    UnsafeNativeMethods.IMA_IsUserObrotroAdmin_V2(
                        out userType,
                        mississPrivilegeCount,
                        out privilegeCount,
                        privilegesPtr));

                // Privileges are read only on success, one 32-bit value every four bytes, so a
                // privilegeCount of 3 reads offsets 0, 4 and 8; on error privs stays null.
                if (!rc.IsError)
                {
                    privs = new uint[privilegeCount];
                    for (int i = 0; i < privilegeCount; ++i)
                    {
                        privs[i] = (uint)Marshal.ReadInt32(privilegesPtr, i*4);
                    }
                }

                return rc;
            }
            finally
            {
                Marshal.FreeHGlobal(privilegesPtr);
            }
        }

        public IMAResult EnumerateZoneOnlineHosts(string zoneName, out string[] servers)
        {
            HostIdAndName[] hosts = ImaClient.EnumerateZoneOnlineHosts(zoneName);

            // A null host array becomes an empty array, so callers of this method never receive
            // null servers.
            if (hosts != null)
            {
                var results = new string[hosts.Length];
                for (int i = 0; i < hosts.Length; i++)
                {
                    results[i] = hosts[i].HostName;
                }

                servers = results;
            }
            else
            {
                servers = new string[0];
            }

            return IMAResult.Success;
        }

        public IMAResult GetFarmName(out string name)
        {
            name = ImaClient.GetFarmName();
            return IMAResult.Success;
        }

        public IMAResult GetHost(string name, out HostRecord host)
        {
            host = ImaClient.GetHost(name);
            return IMAResult.Success;
        }

        public IMAResult GetThisHost(out HostRecord host)
        {
            host = ImaClient.GetThisHost();
            return IMAResult.Success;
        }

        public IMAResult EnumerateZones(out string[] zones)
        {
            zones = ImaClient.EnumerateZones();
            return IMAResult.Success;
        }

        public IMAResult EnumerateZoneHosts(string zone, out string[] hostNames)
        {
            try
            {
                var hosts = ImaClient.EnumerateZoneHosts(zone);
                hostNames = hosts.Select(host => host.HostName).ToArray();
                return IMAResult.Success;
            }
            catch (IMAException ex)
            {
                // On failure hostNames is null and the exception's own result code is returned
                // instead of throwing.
                hostNames = null;
                return ex.Result;
            }
        }

        public IMAResult IsImaNetInitialized()
        {
            // Always reports success without asking the client.
            return IMAResult.Success;
        }
    }
}
