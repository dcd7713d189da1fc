/*
 * Gathers XAServer objects into the model's Items from many selectors (folder, published
 * application, zone, load evaluator, account authority, printer driver, worker group, object, name
 * or wildcard) and also writes, removes or changes logon settings for servers. Each read selector
 * turns its input into server names or uids and funnels them into GetServersByName or
 * GetServersByUid, which batch-read server data, record each failed entry on the shared
 * ErrorHandler and pass the rest to LoadExtData, which may add more fields and then appends to
 * Items. Apart from null arguments, failures are not thrown; they pile up in Handler, and
 * GetServerResults is read afterwards to collect Items together with those errors. Write
 * operations record each server they change successfully as a pass-through item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obrotro.IMA;
using Obrotro.XenApp.Commands;
using System.Xml.Linq;
using Obrotro.IMA.Interop;

namespace Obrotro.XenApp.Service
{
    /// <summary>
    /// Builds up its list of servers through the Add and AddRange calls of TraceModel, so several
    /// selector calls on one instance add to the same result.
    /// </summary>
    internal class ServerModel : TraceModel<XAServer>
    {
        /// <summary>
        /// The two object type codes are compared with ImaUtil.GetTypeFromUid results to sort uids
        /// by type; FarmObjectType is also passed to EnumServers and BatchCommonIdToProductId.
        /// </summary>
        private const ushort WorkerObjectType = 11;
        private const ushort FarmObjectType = 12;
        /// <summary>
        /// ProductAttributeSet is passed to GetServerPropertyOffline4, and FqdnNameIndex picks the
        /// FQDN entry from the returned ServerNames array.
        /// </summary>
        private const byte ProductAttributeSet = 0;
        private const int FqdnNameIndex = 3;

        /// <summary>
        /// Maps server uid to name for ResolveServerName; it lives as long as this instance, so
        /// repeated application lookups reuse names, while failed lookups are never stored and are
        /// retried.
        /// </summary>
        private Dictionary<ulong, string> serverCache = new Dictionary<ulong, string>();
        public ServerModel(string msg) : base(msg) { }
        /// <summary>
        /// When CommonDataOnly is true, GetServersByName skips session counts, LoadExtData skips
        /// RDP port, spooler health and FQDN, and GetLocalHostOnly builds the local server without
        /// a farm query.
        /// </summary>
        public ServerModel(string msg, bool commonDataOnly) : base(msg) { CommonDataOnly = commonDataOnly; }
        public ServerModel(string msg, bool commonDataOnly, ErrorHandler handler)
            : base(msg, handler) { CommonDataOnly = commonDataOnly; }

        private bool CommonDataOnly { get; set; }

        /// <summary>
        /// Builds a fresh snapshot of the servers and errors gathered so far, so it should be read
        /// after the selector calls.
        /// </summary>
        public GetServerResults GetServerResults
        {
            get
            {
                GetServerResults r = new GetServerResults();
                r.Servers = Items;
                r.ErrorItems = Handler.Errors;
                return r;
            }
        }

        /// <summary>
        /// For each folder path, resolves the folder uid, lists its direct nodes, keeps those whose
        /// uid type matches either server type code and fetches them by name; each path is fetched
        /// and added on its own, with no deduplication across paths.
        /// </summary>
        internal void GetServersByFolder(string[] folderPath)
        {
            if (folderPath == null) throw new ArgumentNullException("folderPath");

            foreach (string path in folderPath)
            {
                // server folders only return both worker and core servers
                ulong folderId = FolderConverter.GetServerFolderUid(path, false, Handler);
                // A zero uid means the folder could not be resolved, so that path is skipped and
                // the remaining paths are still processed.
                if (folderId == 0) { continue; }

                ImaNode[] nodes;
                if (Handler.CheckImaError(
                    ImaInterop.ComSrv.EnumerateFolder(folderId, false, out nodes),
                    LocalizedStrings.CannotEnumerateSubfolders(path), "EnumerateFolder", path))
                {
                    List<string> servers = new List<string>();
                    foreach (ImaNode server in nodes)
                    {
                        if (ImaUtil.GetTypeFromUid(server.Uid) == WorkerObjectType ||
                            ImaUtil.GetTypeFromUid(server.Uid) == FarmObjectType)
                        {
                            servers.Add(server.Name);
                        }
                    }
                    // include this path's servers in the list.
                    GetServersByName(servers.ToArray());
                }
            }
        }

        /// <summary>
        /// Reads each application by browser name, resolves the uids in its server table to names,
        /// and merges them in a set so a server shared by several applications is requested only
        /// once; an application that fails to read is reported and skipped. Example: app A on S1
        /// and S2, app B on S2 gives one batch lookup of {S1, S2}.
        /// </summary>
        internal void GetServersByApp(string[] browserNames)
        {
            if (browserNames == null) throw new ArgumentNullException("browserNames");

            HashSet<string> serverSet = new HashSet<string>();
            foreach (string browserName in browserNames)
            {
                MFAppDetailsV5 details;
                if (Handler.CheckImaError(
                    ImaInterop.MFApp.ReadApplicationByBrowserNameV5(browserName, false, out details),
                    LocalizedStrings.ErrorReadingApp(browserName),
                    "ReadApplicationByBrowserNameV5", browserName))
                {
                    string[] servers = null;
                    if (details.ServerTable != null && details.ServerTable.Servers != null)
                    {
                        // ToArray forces the lazy ResolveServerNames iterator here, so name
                        // lookups and their error records happen at this point.
                        servers = ResolveServerNames(details.ServerTable.Servers, serverCache, Handler).ToArray();
                    }

                    if (servers != null)
                    {
                        foreach (string server in servers)
                        {
                            if (!serverSet.Contains(server)) serverSet.Add(server);
                        }
                    }
                }
            }
            GetServersByName(serverSet.ToArray());
        }

        /// <summary>
        /// Returns the cached name for the uid when present; otherwise asks the farm for it, caches
        /// it on success, and on failure records the error and returns null without caching. Add
        /// cannot hit a duplicate key here because TryGetValue just reported the uid as absent.
        /// </summary>
        internal static string ResolveServerName(MFAppServerConfig serverConfig, Dictionary<ulong, string> serverCache, ErrorHandler handler)
        {
            string serverName;
            if (!serverCache.TryGetValue(serverConfig.ServerUid, out serverName))
            {
                if (!handler.CheckImaError(
                    ImaInterop.MFSrv.GetNameByUid(serverConfig.ServerUid, out serverName),
                    LocalizedStrings.CannotFindServerUid(ImaUtil.ToUidString(serverConfig.ServerUid)),
                    "MFSrv.GetNameByUid", serverConfig.ServerUid))
                {
                    return null;
                }
                serverCache.Add(serverConfig.ServerUid, serverName);
            }
            return serverName;
        }

        /// <summary>
        /// Lazily yields the names of the configured servers whose uid type equals FarmObjectType;
        /// other entries are skipped, and uids that cannot be resolved are dropped after their
        /// error is recorded.
        /// </summary>
        internal static IEnumerable<string> ResolveServerNames(MFAppServerConfig[] configs, Dictionary<ulong, string> serverCache, ErrorHandler handler)
        {
            foreach (MFAppServerConfig serverConfig in configs)
            {
                if (ImaUtil.GetTypeFromUid(serverConfig.ServerUid) != FarmObjectType) { continue; }
                string serverName = ResolveServerName(serverConfig, serverCache, handler);
                if (serverName != null)
                {
                    yield return serverName;
                }
            }
        }

        /// <summary>
        /// Online-only asks the system for the zone's online hosts; otherwise all zone hosts are
        /// listed, and an empty zone is reported as not found.
        /// </summary>
        internal void GetServersByZoneName(string[] zoneNames, bool onlineOnly)
        {
            if (zoneNames == null) { throw new ArgumentNullException("zoneNames"); }

            if (onlineOnly)
            {
                GetOnlineServersByZone(zoneNames);
            }
            else
            {
                GetAllServersByZone(zoneNames);
            }
        }

        /// <summary>
        /// Reads all load evaluator assignments once as two parallel arrays, where uids[i] is a
        /// server and leUids[i] is the evaluator assigned to it, then filters them per requested
        /// evaluator; if the read fails, no evaluator is processed.
        /// </summary>
        internal void GetServersByLoadEvaluator(string[] loadEvaluatorNames)
        {
            if (loadEvaluatorNames == null) { throw new ArgumentNullException("loadEvaluatorNames"); }

            ulong[] uids;
            ulong[] leUids;
            if (Handler.CheckImaError(
                ImaInterop.Lms.EnumLoadEvaluatorAssignments(false, out uids, out leUids),
                LocalizedStrings.ErrorReadingLoadEvaluatorAssignments, "EnumLoadEvaluatorAssignments", null))
            {
                foreach (string loadEvaluatorName in loadEvaluatorNames)
                {
                    GetServersByLoadEvaluator(loadEvaluatorName, uids, leUids);
                }
            }
        }

        /// <summary>
        /// Reads the trust data for each account authority and fetches the servers listed in it by
        /// name; an authority whose trust data cannot be read is reported and skipped.
        /// </summary>
        internal void GetServersByAccountAuthority(string[] accountAuthorityNames)
        {
            if (accountAuthorityNames == null) throw new ArgumentNullException("accountAuthorityNames");

            IList<ImaServerName> trustKeyServers;
            foreach (string accountAuthorityName in accountAuthorityNames)
            {
                if (Handler.CheckImaError(
                    ImaInterop.User.GetTrustDataByAA(AccountAuthorityConverter.ToImaAAInfo(accountAuthorityName),
                        out trustKeyServers),
                    LocalizedStrings.ErrorReadingTrustDataForAccountAuthority(accountAuthorityName),
                    "GetTrustDataByAA", accountAuthorityName))
                {
                    GetServersByName((from server in trustKeyServers select server.Name).ToArray());
                }
            }
        }

        internal void GetServersByObject(XAServer[] inputServers)
        {
            if (inputServers == null) { throw new ArgumentNullException("inputServers"); }

            // Only the ServerName of each input object is used, so names go through the same
            // wildcard-or-exact choice as typed input.
            GetServersByInputName((from server in inputServers select server.ServerName).ToArray());
        }

        /// <summary>
        /// Wildcard input enumerates every server in the farm and keeps the names that match; other
        /// input is looked up directly as names or ids.
        /// </summary>
        internal void GetServersByInputName(string[] names)
        {
            if (CommandsService.IsWildcard(names))
            {
                GetServersByFarm(names);
            }
            else
            {
                GetServersByName(names);
            }
        }

        internal void GetLocalHostOnly()
        {
            // Builds the local server from ServerConverter without querying by name and returns,
            // so no extended data is loaded.
            if (CommonDataOnly)
            {
                this.Add(ServerConverter.ToXAServer(Handler));
                return;
            }

            this.GetServersByName(new[] { Environment.MachineName });
        }

        /// <summary>
        /// Collects the servers of every driver into one list and fetches them in a single batch;
        /// the list is not deduplicated, so a server used by two drivers appears twice in the
        /// request.
        /// </summary>
        internal void GetServersByPrinterDriver(string[] driverName)
        {
            List<string> servers = new List<string>();

            foreach (string driver in driverName)
            {
                ImaNode[] servData;
                if (Handler.CheckImaError(
                    ImaInterop.Printer.EnumServersForDriverForAllPlatforms(driver, out servData),
                    LocalizedStrings.CannotFindDriver(driver),
                    "EnumServersForDriverForAllPlatforms", driver))
                {
                    servers.AddRange(from s in servData select s.Name);
                }
            }
            GetServersByName(servers.ToArray());
        }

        /// <summary>
        /// Collects server ids for each worker group into a set, from the group's configured
        /// ServerUIDs when explicitOnly is set or from enumerating the group otherwise, so a server
        /// in several groups is counted once; a group that cannot be resolved is skipped.
        /// </summary>
        internal void GetServersByWorkerGroup(string[] workerGroupName, bool explicitOnly)
        {
            HashSet<ulong> serverSet = new HashSet<ulong>();

            foreach (string workerGroup in workerGroupName)
            {
                if (explicitOnly)
                {
                    // Get specific worker group and use members property to identify servers.
                    var group = WorkerGroupConverter.ResolveWorkerGroup(workerGroup, Handler);

                    if (group != null)
                    {
                        foreach (ulong id in group.Data.ServerUIDs)
                        {
                            if (!serverSet.Contains(id)) { serverSet.Add(id); }
                        }
                    }
                }
                else
                {
                    ulong uid = WorkerGroupConverter.ResolveWorkerGroupUid(workerGroup, Handler);
                    // A zero uid means the worker group name could not be resolved.
                    if (uid == 0) { continue; }

                    // enumerate the workergroup. this will only return online servers
                    ulong[] serversUIDs;
                    if (Handler.CheckImaError(
                        ImaInterop.WorkerGroup.EnumerateWorkerGroupServers(uid, out serversUIDs),
                        LocalizedStrings.ErrorEnumeratingWorkerGroups, "EnumerateWorkerGroupServers",
                        workerGroup))
                    {
                        foreach (ulong id in serversUIDs)
                        {
                            if (!serverSet.Contains(id)) { serverSet.Add(id); }
                        }
                    }
                }
            }
            {
                // The collected ids go through BatchCommonIdToProductId with FarmObjectType before
                // the uid lookup; if that conversion fails, the error is recorded and no server is
                // added for any of the groups.
                ulong[] uids = null;
                if (!Handler.CheckImaError(
                    ImaInterop.ComSrv.BatchCommonIdToProductId(
                        (uint)serverSet.Count, FarmObjectType,
                        serverSet.ToArray(), out uids),
                    LocalizedStrings.ErrorEnumeratingWorkerGroups, "BatchCommonIdToProductId",
                    workerGroupName))
                {
                    return;
                }
                this.GetServersByUid(uids);
            }
        }

        /// <summary>
        /// Unless force is set, resolves ids to names and lets ZoneModel.ValidateZoneChange check
        /// the whole set first; if that check fails, no server is removed. Each server is then
        /// removed independently, so one failure does not stop the others.
        /// </summary>
        internal void RemoveServers(string[] servers, bool force)
        {
            //convert array to names used by isLastZoneMember
            if (servers == null) { throw new ArgumentNullException("servers"); }

            if (!force)
            {
                var names = new List<string>();
                foreach (string server in servers)
                {
                    string name = server;
                    if (CommandsService.IsId(server))
                    {
                        // Ids are turned into names because the zone validation works on names.
                        name = ServerConverter.GetServerName(server, Handler);
                        if (servers == null) { return; }
                    }
                    names.Add(name);
                }
                if (!ZoneModel.ValidateZoneChange("", names.ToArray(), Handler)) { return; }
            }
            foreach (string s in servers)
            {
                this.RemoveServer(s);
            }
        }

        /// <summary>
        /// Set the data for the servers agasint the object
        /// </summary>
        /// <param name="servers">Server names or ids</param>
        /// <param name="template">XAServer object that describes the new server configuration</param>
        internal void SetServers(string[] servers, XAServer template)
        {
            // Each server gets its own SetServerData call with an XML body built from the
            // template; a failure is recorded and the loop goes on, and each success is recorded
            // as a pass-through item with the server string as given.
            if (servers == null) { throw new ArgumentNullException("servers"); }

            foreach (string server in servers)
            {
                if (Handler.CheckImaError(
                    ImaInterop.MFSrv.SetServerData(GetServerXml(server, template)),
                    LocalizedStrings.ErrorWritingServer(server),
                    "SetServerData", server))
                {
                    Handler.AddPassThruItem(server);
                }
            }
        }

        /// <summary>
        /// Applies the logon control mode to the local host only, through HostId.Local, and records
        /// the machine name as a pass-through item on success.
        /// </summary>
        internal void SetLocalServerLogon(LogOnMode? mode)
        {
            if (mode == null) throw new ArgumentNullException("mode");

            string server = Environment.MachineName;
            IList<uint> traceIDs;
            List<HostId> hostIdList = new List<HostId>();
            hostIdList.Add(HostId.Local);

            if (Handler.CheckImaError(
                ImaInterop.MFSrv.SetLogonControlMode(hostIdList, mode.Value.ToLogOnControl(), true, out traceIDs),
                LocalizedStrings.ErrorWritingServer(server),
                "SetServerData", server))
            {
                Handler.AddPassThruItem(server);
            }
        }

        /// <summary>
        /// The first element identifies the server: ServerUID with the parsed uid when the input is
        /// an id, otherwise ServerName. After it, only template properties that are not null are
        /// added, so unset properties are left out of the XML. Example: name SRV1 and a template
        /// with only LogOnsEnabled false gives ServerName SRV1 and EnableLogon 0.
        /// </summary>
        private static XElement[] GetServerChanges(string name, XAServer server)
        {
            var retVal = new List<XElement>();

            if (CommandsService.IsId(name))
            {
                retVal.Add(new XElement("ServerUID", ImaUtil.UidStringToUInt64(name)));
            }
            else
            {
                retVal.Add(new XElement("ServerName", name));
            }

            // optionals
            if (server.LogOnsEnabled != null)
            {
                // The boolean is written as 1 or 0.
                retVal.Add(new XElement("EnableLogon", server.LogOnsEnabled.Value ? 1 : 0));
            }

            if (server.LogOnMode != null)
            {
                retVal.Add(new XElement("LogonControl", server.LogOnMode.Value.ToLogOnControl()));
            }

            if (server.ObrotroEditionString != null)
            {
                retVal.Add(new XElement("CpsEdition", server.ObrotroEditionString));
            }
            return retVal.ToArray();
        }

        /// <summary>
        /// GetServerXml
        /// convert information supplied via SDK and/or Powershell into the format needed by the
        /// ServerUI namespace when modifying a server
        /// </summary>
        /// <param name="server">Server naame or ID</param>
        /// <param name="template">Template object containing data </param>
        private static string GetServerXml(string server, XAServer template)
        {
            // Wraps the changes as one Server element inside a Servers root. Example:
            // <Servers><Server><ServerName>SRV1</ServerName><EnableLogon>0</EnableLogon></Server></Servers>.
            XElement servers =
                new XElement("Servers",
                    new XElement("Server", GetServerChanges(server, template)
                ));

            return servers.ToString();
        }

        /// <summary>
        /// Resolves the name or id to a uid, where zero means it could not be resolved and nothing
        /// is done, then uninstalls the host derived from that uid and records the server as a
        /// pass-through item on success.
        /// </summary>
        private void RemoveServer(string server)
        {
            ulong serverUid = ServerConverter.GetServerUid(server, Handler);
            if (serverUid == 0) { return; }

            if (Handler.CheckImaError(
                ImaInterop.ComSrv.UninstallServer(ImaUtil.GetHostIdFromUid(serverUid)),
                LocalizedStrings.ErrorRemovingServer(server), "UninstallServer", server))
            {
                Handler.AddPassThruItem(server);
            }
        }

        /// <summary>
        /// Enumerates every server of FarmObjectType, keeps those whose name matches one of the
        /// wildcard patterns, and fetches the matches in one batch; if enumeration fails, nothing
        /// is added.
        /// </summary>
        private void GetServersByFarm(string[] names)
        {
            ImaNode[] servers;
            IMAResult result = ImaInterop.ComSrv.EnumServers(FarmObjectType, out servers);

            if (Handler.CheckImaError(result, LocalizedStrings.ErrorEnumeratingServersForFarm,
                "EnumServers", null))
            {
                var serversToRetrieve = new List<string>();
                foreach (var s in servers)
                {
                    if (CommandsService.FilterStrings(names, new[] { s.Name }))
                    {
                        serversToRetrieve.Add(s.Name);
                    }
                }
                this.GetServersByName(serversToRetrieve.ToArray());
            }
        }

        /// <summary>
        /// Null or empty input returns without adding anything. Names are uppercased in place, so
        /// the caller's array is changed too.
        /// </summary>
        private void GetServersByName(string[] name)
        {
            if (name == null) { return; }
            if (name.Length == 0) { return; }

            for (int i = 0; i < name.Length; i++)
            {
                name[i] = name[i].ToUpperInvariant();
            }

            IMAResult success;
            CpsServerData2[] data;
            // A single IsId check over the whole array picks either uid or name lookup for every
            // entry.
            bool isId = CommandsService.IsId(name);
            if (isId)
            {
                ulong[] uid = new ulong[name.Length];
                for (int i = 0; i < name.Length; i++)
                {
                    uid[i] = ImaUtil.UidStringToUInt64(name[i]);
                }
                // The batch call's result is only recorded; the per-entry results in data are
                // still checked below.
                Handler.CheckImaError(
                    ImaInterop.MFSrv.GetServerDataByUid2(uid, out data),
                    LocalizedStrings.ErrorReadingServersInBatch,
                    "GetServerDataByUid", name);
            }
            else
            {
                Handler.CheckImaError(
                    ImaInterop.MFSrv.GetServerDataByName2(name, out data),
                    LocalizedStrings.ErrorReadingServersInBatch,
                    "GetServerDataByName", name);
            }

            {
                var result = new List<XAServer>();
                var resultUids = new List<ulong>();
                // data[i] is paired with name[i] by index, so each per-entry error names the
                // matching input.
                for (int i = 0; i < data.Length; i++)
                {
                    CpsServerData2 server = data[i];
                    success = new IMAResult((int)server.Result);
                    bool process = false;
                    if (isId)
                    {
                        process = Handler.CheckImaError(success,
                            LocalizedStrings.CannotFindServerUid(name[i]),
                            "GetServerDataByUid", name[i]);
                    }
                    else
                    {
                        process = Handler.CheckImaError(success,
                            LocalizedStrings.CannotFindServerName(name[i]),
                            "GetServerDataByName", name[i]);
                    }

                    // result and resultUids are appended together, so index i in one always
                    // matches index i in the other, which the session count loop relies on.
                    if (process)
                    {
                        result.Add(server.ToXAServer(Handler));
                        resultUids.Add(server.ServerUid);
                    }
                }

                // Session counts are read per server and only without CommonDataOnly; a failed
                // read is recorded and leaves SessionCount unset for that server.
                if (!this.CommonDataOnly && resultUids.Count > 0)
                {
                    for (int i = 0; i < resultUids.Count; i++)
                    {
                        uint sessionCount;
                        if (Handler.CheckImaError(
                            ImaInterop.Sessions.GetSessionCountOnServer(
                                ImaUtil.GetHostIdFromUid(resultUids[i]), true, out sessionCount),
                            LocalizedStrings.ErrorReadingSessionCount,
                            "GetSessionCountForServersInFarm", null))
                        {
                            result[i].SessionCount = (int)sessionCount;
                        }
                    }
                }
                LoadExtData(result.ToArray());
            }
        }

        /// <summary>
        /// query servers by names, do not return partial results.
        /// </summary>
        internal static IEnumerable<XAServer> GetServersByInputName(string[] names, bool commonDataOnly,
            TraceModelBase model)
        {
            // The new model shares the caller's Handler and message, so its errors land in the
            // caller's error list while the servers are returned rather than added to the caller's
            // Items.
            var serverModel = new ServerModel(model.Message, commonDataOnly, model.Handler);
            if (CommandsService.IsWildcard(names))
            {
                serverModel.GetServersByFarm(names);
            }
            else
            {
                serverModel.GetServersByName(names);
            }
            return serverModel.Items;
        }

        /// <summary>
        /// Fetches the online hosts of each zone by name; a zone whose enumeration fails is
        /// reported and skipped.
        /// </summary>
        private void GetOnlineServersByZone(string[] zones)
        {
            foreach (string zone in zones)
            {
                string[] names;
                if (Handler.CheckImaError(
                    ImaInterop.ImaSystem.EnumerateZoneOnlineHosts(zone, out names),
                    LocalizedStrings.ErrorEnumeratingOnlineServersForZone(zone),
                    "EnumerateZoneOnlineHosts", zone))
                {
                    this.GetServersByName(names);
                }
            }
        }

        /// <summary>
        /// Logs each zone, then fetches all its hosts by name. An empty host list is reported as an
        /// unknown zone even when the call succeeded; AddError then stores the generic failure code
        /// with IsError false.
        /// </summary>
        private void GetAllServersByZone(string[] zones)
        {
            foreach (string zone in zones)
            {
                string[] name;
                LocalTrace.TraceInformation(LocalizedStrings.ProcessingZoneName(zone));
                IMAResult result = ImaInterop.ImaSystem.EnumerateZoneHosts(zone, out name);
                if (result.IsError || name.Length == 0)
                {
                    Handler.AddError(LocalizedStrings.CannotFindZoneName(zone),
                        "EnumerateZoneHosts", result, zone);
                    continue;
                }
                this.GetServersByName(name);
            }
        }

        /// <summary>
        /// Batch-reads servers by uid, where data[i] pairs with uid[i]; failed entries are recorded
        /// with an empty error id and successful ones are converted and passed to LoadExtData.
        /// </summary>
        private void GetServersByUid(ulong[] uid)
        {
            CpsServerData2[] data;
            IMAResult sucess = ImaInterop.MFSrv.GetServerDataByUid2(uid, out data);
            Handler.CheckImaError(sucess, LocalizedStrings.ErrorReadingServersInBatch,
                "GetServerDataByUid", uid);

            var results = new List<CpsServerData2>();
            for (int i = 0; i < data.Length; i++)
            {
                CpsServerData2 server = data[i];
                sucess = new IMAResult((int)server.Result);
                if (Handler.CheckImaError(sucess, LocalizedStrings.CannotFindServerUid(ImaUtil.ToUidString(uid[i])), "", uid[i]))
                {
                    results.Add(server);
                }
            }

            this.LoadExtData(
                (from s in results select s.ToXAServer(Handler)).ToArray());
        }

        /// <summary>
        /// Maps the evaluator name to its internal name, reads its uid, and keeps each server whose
        /// assignment matches. Example: serverUids [A, B, C] and leUids [X, Y, X] with rules.Uid X
        /// gives [A, C].
        /// </summary>
        private void GetServersByLoadEvaluator(string loadEvaluator, ulong[] serverUids, ulong[] leUids)
        {
            string internalName = LoadEvaluatorConverter.ToInternalLoadEvaluatorName(loadEvaluator);

            LMLoadEvaluatorAndRules rules;
            if (Handler.CheckImaError(
                ImaInterop.Lms.QueryLEDataByName(internalName, out rules),
                LocalizedStrings.CannotFindLoadEvaluatorName(loadEvaluator),
                "GetAppsByLoadEvaluator", loadEvaluator))
            {
                var uidListToGetServers = new List<ulong>();
                for (int i = 0; i < leUids.Length; i++)
                {
                    if (leUids[i] == rules.Uid)
                    {
                        uidListToGetServers.Add(serverUids[i]);
                    }
                }
                this.GetServersByUid(uidListToGetServers.ToArray());
            }
        }

        /// <summary>
        /// Without CommonDataOnly, fills in RDP port, spooler health and FQDN before adding; with
        /// it, the servers are added as they are.
        /// </summary>
        private void LoadExtData(XAServer[] obrotroServers)
        {
            if (!CommonDataOnly)
            {
                // rdp port number
                string[] names = (from cs in obrotroServers select cs.ServerName).ToArray();
                CpsServerDataExt[] data;
                // The extended data is read by name in one batch, and data[i] pairs with
                // obrotroServers[i]; RdpPortNumber is set only when that entry's result is not an
                // error.
                IMAResult success = ImaInterop.MFSrv.GetServerDataByNameExt(names, out data);
                this.Handler.CheckImaError(success, LocalizedStrings.ErrorReadingServersInBatch,
                    "GetServerDataByNameExt", names);
                for (int i = 0; i < data.Length; i++)
                {
                    CpsServerDataExt server = data[i];
                    success = new IMAResult((int)server.Result);
                    this.Handler.CheckImaError(success,
                        LocalizedStrings.CannotFindServerName(names[i]), "LoadExtData", names[i]);
                    
                    if (success.IsError == false)
                    {
                        obrotroServers[i].RdpPortNumber = (int)data[i].RdpPort;
                    }
                }

                foreach (XAServer s in obrotroServers)
                {
                    // Spooler Health
                    bool healthy = true;
                    // Each server's host id is resolved by name for the spooler health check.
                    uint serverHostId = ServerConverter.ResolveHostId(s.ServerName, this.Handler);
                    HostId hostId = new HostId(serverHostId);

                    // IsSpoolerHealthy takes the out value whatever the result, and a failure is
                    // only recorded.
                    IMAResult result = ImaInterop.MFSrv.CheckSpoolerHealth(hostId, out healthy);
                    this.Handler.CheckImaError(result, LocalizedStrings.ErrorCheckingSpoolerHealth,
                        "CheckSpoolerHealth", s);
                    s.IsSpoolerHealthy = healthy;

                    // fqdn
                    ImaServerProperty4 property;
                    // The FQDN is read from the offline property set using the uid parsed from
                    // ServerId, taking the name at FqdnNameIndex.
                    result = ImaInterop.MFSrv.GetServerPropertyOffline4(
                        ImaUtil.UidStringToUInt64(s.ServerId),
                        ProductAttributeSet, out property);
                    s.ServerFqdn = property.ServerNames[FqdnNameIndex];
                }
            }

            // Adding happens in both branches, so servers reach Items whether or not extended data
            // was loaded.
            this.AddRange(obrotroServers);
        }
    }
}
