/*
 * Declares farm, zone and host queries; each returns an IMAResult status, and any data comes back
 * only through out parameters.
 */
namespace Obrotro.IMA.Interop
{
    public interface IImaSystem
    {
        IMAResult IsImaNetInitialized();
        IMAResult GetObrotroAdminType(out uint userType, out uint[] privs);
        IMAResult EnumerateZoneOnlineHosts(string zoneName, out string[] servers);
        IMAResult GetFarmName(out string name);
        IMAResult GetHost(string name, out HostRecord host);
        IMAResult GetThisHost(out HostRecord host);
        IMAResult EnumerateZones(out string[] zones);
        IMAResult EnumerateZoneHosts(string zone, out string[] hostNames);
    }
}
