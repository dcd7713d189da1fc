/*
 * Reads the user profile path and size for sessions. GetSessionProfileByServer turns the server's
 * host id and the session id into a session guid, queries the profile info and adds one
 * XASessionProfile when that succeeds. GetSessionProfileByObject runs the same steps for each
 * given session.
 */
using Obrotro.Diagnostics;
using Obrotro.IMA;
using Interop = Obrotro.IMA.Interop;

using Obrotro.XenApp.Commands;

namespace Obrotro.XenApp.Service
{
    internal class SessionProfileModel : TraceModel<XASessionProfile>
    {
        public SessionProfileModel(string msg)
            : base(msg)
        { }

        internal void GetSessionProfileByServer(string server, int id)
        {
            XASessionProfile profile = new XASessionProfile();

            uint hostid = ServerConverter.ResolveHostId(server, Handler);
            string guid = SessionConverter.SessionIdToGuid(hostid, id, Handler);
            // A null guid ends the call without adding a profile.
            if (guid == null) return;

            string path;
            ulong size;
            IMAResult result =
                Interop.ImaInterop.Sessions.GetUserProfileInfo(new HostId(hostid), guid, out path, out size);
            // On failure the error is recorded against the guid, and the profile created earlier
            // is discarded.
            if (!Handler.CheckImaError(result, LocalizedStrings.ErrorGettingUserProfileInfo(guid),
                "GetUserProfileInfo", guid))
                return;
            profile.Path = path;
            profile.Size = size;
            Add(profile);
        }

        internal void GetSessionProfileByObject(XASession[] sessions)
        {
            foreach (var s in sessions)
            {
                // Each session must carry an id, because Value throws on an empty one.
                GetSessionProfileByServer(s.ServerName, s.SessionId.Value);
            }
        }

        public GetSessionProfileResults GetSessionProfileResults
        { get { return new GetSessionProfileResults { Profile = Items, ErrorItems = Handler.Errors }; } }
    }
}
