// Stand-in for the XenApp farm's administrators and worker-group folders (see FarmServices.cs):
// the administrators the farm comes with, and a worker-group folder as the farm reads it back,
// named by its DN.
using System;
using System.Linq;
using Obrotro.IMA;
using Obrotro.IMA.SubSystems;

namespace Obrotro.Stubs.ImaRaClient
{
    internal sealed partial class AdminToolService
    {
        // Administrator types, and the farm and folder tasks of the administrators the farm comes with.
        private const uint FullAdmin = 1;
        private const uint CustomAdmin = 16;
        private const uint ViewFarm = 61;
        private const uint ViewServers = 81;
        private const uint ViewSessions = 71;

        private static ImaAdminCreateInfo NewAdmin(string dn, string friendlyName, uint userType, uint[] privileges)
        {
            return new ImaAdminCreateInfo
            {
                User = new ImaAdminUserInfo
                {
                    UserDN = dn,
                    FriendlyName = friendlyName,
                    Info = new ImaAdminBasicInfo { Enabled = 1, UserType = userType, Privileges = privileges },
                },
                Contact = new ImaAdminContactInfo { EmailAddress = String.Empty, SmsNumber = String.Empty, SmsGateway = String.Empty },
            };
        }
    }

    internal sealed partial class WorkerGroupService
    {
        /// <summary>A copy of the folder named by its DN, the path of folder names from the root.</summary>
        private WorkerGroupFolder NamedByDN(WorkerGroupFolder folder)
        {
            string dn = folder.Name;
            for (ulong id = folder.ParentFolderID; id != 0; id = this.folders[id].ParentFolderID)
                dn = this.folders[id].Name + "/" + dn;
            return new WorkerGroupFolder
            {
                UID = folder.UID,
                Name = dn,
                ParentFolderID = folder.ParentFolderID,
                SubFolderUIDs = folder.SubFolderUIDs,
                WorkerGroupUIDs = folder.WorkerGroupUIDs,
            };
        }

        private void AddGroup(string name, string description, ulong folderId, string zone)
        {
            WorkerGroup created;
            CreateWorkerGroup(new WorkerGroup
            {
                Data = new WorkerGroupInfo
                {
                    Name = name,
                    Description = description,
                    FolderID = folderId,
                    ServerUIDs = this.farm.Hosts.Where(h => h.Zone == zone).Select(h => h.Uid).ToArray(),
                    ServerGroups = new string[0],
                    OUs = new string[0],
                },
            }, out created);
        }
    }
}
