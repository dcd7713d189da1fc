/*
 * Declares two-way string lookups between SID and server group, and between GUID and OU; the GUID
 * and OU pair also takes a user and password.
 */
namespace Obrotro.IMA.Interop
{
    public interface IDirectoryServices
    {
        string SidToServerGroup(string sid);
        string ServerGroupToSid(string group);
        string GuidToOU(string guid, string user, string password);
        string OUToGuid(string ou, string user, string password);
    }
}
