/*
 * Lists and changes the servers, server groups and OUs of worker groups. GetWorkerGroupServers
 * reads each group's view and converts the servers in it. SetWorkerGroupServers resolves its
 * inputs once (server names to uids, groups to SIDs, OUs to GUIDs) and then, for each worker group
 * name, reads the group, merges the three lists and writes it back. IsAddCmdlet, set by the
 * two-argument constructor, decides whether the merge adds entries or removes them.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Obrotro.Diagnostics;
using Obrotro.IMA;
using Interop = Obrotro.IMA.Interop;
using Obrotro.XenApp.Commands;

namespace Obrotro.XenApp.Service
{
    internal class WorkerGroupServerModel : TraceModel<XAWorkerGroupServer>
    {
        public WorkerGroupServerModel(string msg)
            : base(msg)
        { }

        public WorkerGroupServerModel(string msg, bool isAddCmdlet)
            : base(msg, isAddCmdlet)
        { }

        public GetWorkerGroupServerResults GetWorkerGroupServerResults
        { get { return new GetWorkerGroupServerResults { WorkerGroupServers = Items, ErrorItems = Handler.Errors }; } }

        internal void GetWorkerGroupServers(string[] names)
        {
            if (names == null) throw new ArgumentNullException("names");

            foreach (string name in names)
            {
                ulong uid = WorkerGroupConverter.ResolveWorkerGroupUid(name, Handler);
                if (uid == 0) continue;
                Obrotro.IMA.SubSystems.WorkerGroupView wgv;
                if (!Handler.CheckImaError(Interop.ImaInterop.WorkerGroup.ReadWorkerGroupView(uid, out wgv),
                    LocalizedStrings.CannotFindWorkerGroupName(name), "ReadWorkerGroupView", name)) continue;

                AddRange(WorkerGroupConverter.ToXAWorkerGroupServer(wgv.Name, wgv.Servers));
            }
        }

        internal void SetWorkerGroupServers(string[] names, string[] servers, string[] groups, string[] ous, ObrotroCredential cred)
        {
            if (names == null) throw new ArgumentNullException("names");

            // This starts as an empty array rather than null, so the length sum below works when
            // no servers are given.
            var uids = new ulong[0];
            if (servers != null)
            {
                var xaServers = ServerModel.GetServersByInputName(servers, true, this);
                // A null lookup result stops the whole operation before any worker group is
                // touched.
                if (xaServers == null) return;
                uids = ServerConverter.ToServerUids(
                    xaServers.Select(xa => xa.ServerName).ToArray(), Handler);
                // If servers were given but none resolved to a uid, nothing is written.
                if (uids == null || uids.Length == 0) return;
            }

            // The line after this reads the Length of both converted arrays, so a null from either
            // converter would throw there.
            groups = WorkerGroupConverter.ServerGroupsToSids(groups, Handler);
            ous = WorkerGroupConverter.OUsToGuids(ous, cred, Handler);
            // Stops only when errors were recorded and nothing is left to apply. With no errors
            // and all lists empty, each group is still read and written back unchanged.
            if (Handler.HasErrors && uids.Length + groups.Length + ous.Length == 0)
                return;

            foreach (var name in names)
            {
                if (SetWorkerGroupServer(name, uids, groups, ous))
                    Handler.AddPassThruItem(name);
            }
        }

        private bool SetWorkerGroupServer(string name, ulong[] uids, string[] groups, string[] ous)
        {
            Obrotro.IMA.SubSystems.WorkerGroup data = WorkerGroupConverter.ResolveWorkerGroup(name, Handler);
            if (data == null) return false;
            // All three lists are merged in the same mode before the single update call.
            UpdateServers(data, uids, groups, ous);
            return Handler.CheckImaError(Interop.ImaInterop.WorkerGroup.UpdateWorkerGroup(data),
                LocalizedStrings.ErrorWritingWorkerGroup(name), "UpdateWorkerGroup", name);
        }

        private void UpdateServers(Obrotro.IMA.SubSystems.WorkerGroup wg, ulong[] uids, string[] groups, string[] ous)
        {
            wg.Data.ServerUIDs = UpdateList(wg.Data.ServerUIDs, uids, IsAddCmdlet);
            wg.Data.ServerGroups = UpdateList(wg.Data.ServerGroups, groups, IsAddCmdlet);
            wg.Data.OUs = UpdateList(wg.Data.OUs, ous, IsAddCmdlet);
        }

        /// <summary>
        /// Copies items and then applies each value in turn. In add mode it appends the value if
        /// absent; otherwise it removes the value if present. For example, items [1,2] with values
        /// [2,3] gives [1,2,3] when adding and [1] when removing. Null values leave the list
        /// unchanged, while null items makes the List constructor throw.
        /// </summary>
        private static T[] UpdateList<T>(T[] items, T[] servers, bool isAdd)
        {
            var lst = new List<T>(items);
            if (servers != null)
            {
                foreach (var s in servers)
                {
                    // Contains uses default equality, so string SIDs and GUIDs must match case
                    // exactly.
                    bool contained = lst.Contains(s);
                    if (isAdd)
                    {
                        if (!contained) lst.Add(s);
                    }
                    else
                    {
                        // Remove deletes only the first occurrence, so a duplicate entry in items
                        // stays.
                        if (contained) lst.Remove(s);
                    }
                }
            }
            return lst.ToArray();
        }
    }
}
