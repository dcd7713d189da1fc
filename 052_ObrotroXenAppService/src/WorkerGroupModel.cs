/*
 * Reads, creates, updates and removes worker groups through IMA and collects them as XAWorkerGroup
 * items. Groups can be found by name, wildcard, folder, published application or server, and
 * failures are recorded in Handler as each lookup goes. Write methods report each successful name
 * through Handler.AddPassThruItem. The static helpers turn an application's server entries into
 * worker groups, using a uid-keyed cache that the caller supplies; GetWorkerGroupsByApp passes
 * this instance's workerCache.
 */
using Obrotro.IMA;
using Obrotro.IMA.Interop;
using Obrotro.IMA.SubSystems;
using Obrotro.XenApp.Commands;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Obrotro.XenApp.Service
{
    internal class WorkerGroupModel : TraceModel<XAWorkerGroup>
    {
        /// <summary>
        /// Type code compared with the type that ImaUtil.GetTypeFromUid extracts from each server
        /// uid, so that only worker-group entries of an application's server table are resolved.
        /// </summary>
        private const int ImaTypeWorkerGroup = 848;

        /// <summary>
        /// Lives as long as this model, so repeated GetWorkerGroupsByApp calls reuse groups that
        /// were already resolved.
        /// </summary>
        readonly Dictionary<UInt64, WorkerGroup> workerCache = new Dictionary<UInt64, WorkerGroup>();

        public WorkerGroupModel(string msg) : base(msg)
        {
        }

        /// <summary>
        /// Shares an existing ErrorHandler, so errors found through this model are recorded in the
        /// caller's handler.
        /// </summary>
        public WorkerGroupModel(String msg, ErrorHandler handler)
            : base(msg, handler)
        {
        }

        public GetWorkerGroupResults GetWorkerGroupResults
        {
            get
            {
                return new GetWorkerGroupResults
                {
                    WorkerGroups = Items,
                    ErrorItems = Handler.Errors
                };
            }
        }

        /// <summary>
        /// Re-reads each group by its name; a null array throws before any lookup.
        /// </summary>
        internal void EnumWorkerGroupsByObject(XAWorkerGroup[] wgs)
        {
            if (wgs == null)
            {
                throw new ArgumentNullException("wgs");
            }
            GetWorkerGroupsByName(wgs.Select(wg => wg.WorkerGroupName).ToArray());
        }

        /// <summary>
        /// Names that count as wildcards are matched against a full farm enumeration; otherwise
        /// each name is looked up directly.
        /// </summary>
        internal void EnumWorkerGroups(string[] name)
        {
            if (CommandsService.IsWildcard(name))
            {
                GetWorkerGroupsByFarm(name);
            }
            else
            {
                GetWorkerGroupsByName(name);
            }
        }

        internal void GetWorkerGroupsByName(string[] names)
        {
            // Each name gets its own converter lookup, and failures are reported through Handler.
            var results = names.Select((name) => WorkerGroupConverter.GetWorkerGroupByName(name, Handler));
            AddRange(results);
        }

        internal void GetWorkerGroupsByFolder(string[] folderPath)
        {
            if (folderPath == null)
            {
                throw new ArgumentNullException("folderPath");
            }
            foreach (var path in folderPath)
            {
                // A uid of 0 means the folder path did not resolve, and that path is skipped.
                UInt64 uid = FolderConverter.GetWorkerGroupFolderUid(path, false, Handler);
                if (uid == 0)
                {
                    continue;
                }
                WorkerGroupFolder folder;
                if (!Handler.CheckImaError(ImaInterop.WorkerGroup.ReadFolder(uid, out folder),
                    LocalizedStrings.ErrorReadingWorkerGroupsForFolder(path), "ReadFolder", path))
                {
                    continue;
                }
                // Every worker group uid listed in the folder is read on its own.
                var results = folder.WorkerGroupUIDs.Select((id) => WorkerGroupConverter.GetWorkerGroupByUid(id, Handler));
                AddRange(results);
            }

        }

        internal void GetWorkerGroupsByApp(string[] browserNames)
        {
            if (browserNames == null)
            {
                throw new ArgumentNullException("browserNames");
            }
            // Deduplicates by worker group name across all applications, so two apps published to
            // the same group add it only once.
            var done = new HashSet<string>();
            foreach (var name in browserNames)
            {
                MFAppDetailsV5 applicationInfo;
                var result = ImaInterop.MFApp.ReadApplicationByBrowserNameV5(name, false /*fSnapshot*/, out applicationInfo);
                if (!Handler.CheckImaError(result, LocalizedStrings.ErrorReadingApp(name), "ReadApplicationByBrowserName", name))
                {
                    continue;
                }
                WorkerGroup[] wgs = null;
                // An application without a server table, or without servers in it, adds nothing.
                if (applicationInfo.ServerTable != null && applicationInfo.ServerTable.Servers != null)
                {
                    // ToArray runs the lazy resolver right away, filling workerCache as it goes.
                    wgs = ResolveWorkerGroups(applicationInfo.ServerTable.Servers, workerCache, Handler).ToArray();
                }
                if (wgs != null)
                {
                    foreach (var wg in wgs)
                    {
                        if (done.Contains(wg.Data.Name))
                        {
                            continue;
                        }
                        Add(WorkerGroupConverter.ToXAWorkerGroup(wg, Handler));
                        done.Add(wg.Data.Name);
                    }
                }
            }
        }

        internal void GetWorkerGroupsByServer(string[] serverNames, bool explicitOnly)
        {
            if (serverNames == null)
            {
                throw new ArgumentNullException("serverNames");
            }
            // Unresolved server names give no uids; if none resolve, the method returns without
            // enumerating.
            var serverUids = ServerConverter.ToServerUids(serverNames, Handler);
            if (serverUids == null || serverUids.Length == 0)
            {
                return;
            }
            IList<WorkerGroup> wgs;
            foreach (var serveruid in serverUids)
            {
                // When explicitOnly is false the enumeration flag is true. A failure on one server
                // is recorded and the loop goes on, and groups are not deduplicated across
                // servers.
                if (Handler.CheckImaError(ImaInterop.WorkerGroup.EnumerateWorkerGroupsByServer(serveruid, !explicitOnly, out wgs),
                    LocalizedStrings.ErrorEnumeratingWorkerGroups, "EnumerateWorkerGroups", null))
                {
                    foreach (var wg in wgs)
                    {
                        Add(WorkerGroupConverter.ToXAWorkerGroup(wg, Handler));
                    }
                }
            }
        }

        /// <summary>
        /// Runs EnumWorkerGroups on a temporary model that shares the caller's message and handler,
        /// so errors land with the caller and only the found groups are returned.
        /// </summary>
        internal static IEnumerable<XAWorkerGroup> GetWorkerGroupsByInputName(string[] name, TraceModelBase model)
        {
            var wgmodel = new WorkerGroupModel(model.Message, model.Handler);
            wgmodel.EnumWorkerGroups(name);
            return wgmodel.Items;
        }

        /// <summary>
        /// Creates or updates each named group from the template. When ApplyChanges fails, that
        /// name is skipped. A failed create, update or resolve breaks the loop, so the remaining
        /// names are not processed. Each success is recorded as a pass-thru item.
        /// </summary>
        internal void SetWorkerGroups(string[] names, XAWorkerGroup template, ObrotroCredential cred, bool isNew, bool force)
        {
            if (names == null)
            {
                throw new ArgumentNullException("names");
            }
            foreach (var name in names)
            {
                if (isNew)
                {
                    // Starts from a new IMA worker group object that carries only the name, and
                    // the template then fills the rest.
                    var wg = WorkerGroupConverter.GetNewImaWorkerGroup(name);
                    if (!WorkerGroupConverter.ApplyChanges(wg, template, cred, force, Handler))
                    {
                        continue;
                    }
                    WorkerGroup newWg;
                    if (!Handler.CheckImaError(ImaInterop.WorkerGroup.CreateWorkerGroup(wg, out newWg),
                        LocalizedStrings.ErrorCreatingWorkerGroup(name), "CreateWorkerGroup", name))
                    {
                        break;
                    }
                    Handler.AddPassThruItem(wg.Data.Name);
                }
                else
                {
                    // A name that does not resolve stops the whole loop, not only this name.
                    var wg = WorkerGroupConverter.ResolveWorkerGroup(name, Handler);
                    if (wg == null)
                    {
                        break;
                    }
                    if (!WorkerGroupConverter.ApplyChanges(wg, template, cred, force, Handler))
                    {
                        continue;
                    }
                    if (!Handler.CheckImaError(ImaInterop.WorkerGroup.UpdateWorkerGroup(wg),
                        LocalizedStrings.ErrorWritingWorkerGroup(name), "UpdateWorkerGroup", name))
                    {
                        break;
                    }
                    Handler.AddPassThruItem(wg.Data.Name);
                }
            }
        }

        /// <summary>
        /// Names that do not resolve to a uid are skipped; a successful delete records the name as
        /// a pass-thru item.
        /// </summary>
        internal void RemoveWorkerGroups(string[] names)
        {
            if (names == null)
            {
                throw new ArgumentNullException("names");
            }
            foreach (var name in names)
            {
                var uid = WorkerGroupConverter.ResolveWorkerGroupUid(name, Handler);
                if (uid != 0)
                {
                    if (Handler.CheckImaError(ImaInterop.WorkerGroup.DeleteWorkerGroup(uid),
                        LocalizedStrings.ErrorRemovingWorkerGroup(name), "DeleteWorkerGroup", name))
                    {
                        Handler.AddPassThruItem(name);
                    }
                }
            }
        }

        /// <summary>
        /// Enumerates every group in the farm and keeps those whose name passes the wildcard
        /// filter; if the enumeration fails, the error is recorded and nothing is added.
        /// </summary>
        internal void GetWorkerGroupsByFarm(string[] wildcards)
        {
            IList<WorkerGroup> wgs;
            if (!Handler.CheckImaError(ImaInterop.WorkerGroup.EnumerateWorkerGroups(out wgs),
                LocalizedStrings.ErrorEnumeratingWorkerGroups, "EnumerateWorkerGroups", null))
            {
                return;
            }
            var res = wgs.Where((wg) => CommandsService.FilterStrings(wildcards, new string[] { wg.Data.Name }))
                .Select((wg) => WorkerGroupConverter.ToXAWorkerGroup(wg, Handler));
            AddRange(res);
        }

        /// <summary>
        /// Returns the cached group for the server uid or resolves and caches it; a failed resolve
        /// is not cached, so the next call tries again.
        /// </summary>
        internal static WorkerGroup ResolveWorkerGroup(MFAppServerConfig serverConfig,
            Dictionary<ulong, WorkerGroup> workerCache, ErrorHandler handler)
        {
            WorkerGroup worker;
            if (!workerCache.TryGetValue(serverConfig.ServerUid, out worker))
            {
                worker = WorkerGroupConverter.ResolveWorkerGroup(serverConfig.ServerUid, handler);
                if (worker == null)
                {
                    return null;
                }
                workerCache.Add(serverConfig.ServerUid, worker);
            }
            return worker;
        }

        /// <summary>
        /// Lazy iterator that yields the resolved worker group for each config whose uid type
        /// matches the worker-group code, skipping entries that do not resolve.
        /// </summary>
        internal static IEnumerable<WorkerGroup> ResolveWorkerGroups(MFAppServerConfig[] configs,
            Dictionary<ulong, WorkerGroup> workerCache, ErrorHandler handler)
        {
            foreach (var config in configs)
            {
                if (Obrotro.IMA.ImaUtil.GetTypeFromUid(config.ServerUid) != ImaTypeWorkerGroup)
                {
                    continue;
                }
                var wg = ResolveWorkerGroup(config, workerCache, handler);
                if (wg == null)
                {
                    continue;
                }
                yield return wg;
            }
        }
    }
}
