/*
 * Adds servers to, or removes them from, the server lists of named published applications; the
 * isAddCmdlet flag given to the base model decides which. SetAppServers builds one server table
 * from the server and worker names and reuses it for every app. For each app it loads the common
 * details, picks a write path by application type, merges the table into the app's current server
 * list, and writes the app back. Only apps whose write succeeds are added as pass-through items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obrotro.IMA;
using Obrotro.IMA.Interop;
using Obrotro.XenApp.Commands;

namespace Obrotro.XenApp.Service
{
    internal class AppServerModel : TraceModelBase
    {
        public AppServerModel(string msg, bool isAddCmdlet)
            : base(msg, isAddCmdlet) { }

        internal void SetAppServers(string[] apps, string[] servers, string[] workers)
        {
            // Only apps is checked here; servers and workers go to the converter as they are.
            if (apps == null)
            {
                throw new ArgumentNullException("apps");
            }
            
            MFAppDetailsServerTable serverTable = AppConverter.ToMFAppDetailsServerTable(servers, workers, true, this, null);
            // With no table or no servers, the method returns before any app is read or written,
            // so nothing is passed through.
            if (serverTable == null || serverTable.Servers.Length == 0)
            {
                return;
            }

            foreach (string app in apps)
            {
                if (SetAppServer(app, serverTable))
                {
                    Handler.AddPassThruItem(app);
                }
            }
        }

        private bool SetAppServer(string name, MFAppDetailsServerTable serverTable)
        {
            // A null result makes the method return false, so this app is skipped and not passed
            // through.
            ImaCommonAppDetailsV1 cApp = AppConverter.GetCommonApp(name, Handler);
            if (cApp == null)
            {
                return false;
            }

            ulong uid = cApp.App.ApplicationId;

            ApplicationType type = AppConverter.ToAppType(cApp.App);
            string protocol = AppConverter.GetAppProtocolByType(type);

            // Server-installed apps and server desktops take one write path, the three streamed
            // types take the other, and any other type is reported as an invalid operation.
            switch (type)
            {
                case ApplicationType.ServerInstalled:
                case ApplicationType.ServerDesktop:
                    return WriteServerInstalledApp(name, uid, protocol, serverTable.Servers, this);
                case ApplicationType.StreamedToServer:
                case ApplicationType.StreamedToClientOrInstalled:
                case ApplicationType.StreamedToClientOrStreamedToServer:
                    return WriteStreamedApp(name, uid, protocol, serverTable.Servers, this);
                default:
                    Handler.AddError(LocalizedStrings.InvalidOperationForAppType, "SetAppServer", IMAResult.Failure, name);
                    return false;
            }
        }

        private bool WriteStreamedApp(string name, ulong uid, string protocol, MFAppServerConfig[] updates, TraceModelBase model)
        {
            ulong appId; string meta;

            MFAppDetailsV6 mfapp;

            // The full details are reloaded by uid, not by name, before the server list is
            // replaced.
            if (!AppConverter.ToMFApp(null, uid, false, model, out mfapp))
            {
                return false;
            }
            mfapp.App5.ServerTable.Servers = UpdateServers(mfapp.App5.ServerTable.Servers, updates);

            // This call differs from the one in WriteServerInstalledApp only in its fourth
            // argument, which is false here and true there.
            return model.Handler.CheckImaError(ImaInterop.MFApp.WriteApplicationV7(uid, true, protocol, false, mfapp, out appId, out meta),
                         LocalizedStrings.ErrorWritingApp(name), "MFApp.WriteApplicationV7", name);
        }

        private bool WriteServerInstalledApp(string name, ulong uid, string protocol, MFAppServerConfig[] updates, TraceModelBase model)
        {
            ulong appId; string meta;

            MFAppDetailsV6 mfapp;

            if (!AppConverter.ToMFApp(null, uid, false, model, out mfapp))
            {
                return false;
            }
            mfapp.App5.ServerTable.Servers = UpdateServers(mfapp.App5.ServerTable.Servers, updates);

            return model.Handler.CheckImaError(ImaInterop.MFApp.WriteApplicationV7(uid, true, protocol, true, mfapp, out appId, out meta),
                         LocalizedStrings.ErrorWritingApp(name), "MFApp.WriteApplicationV7", name);
        }

        private MFAppServerConfig[] UpdateServers(MFAppServerConfig[] servers, MFAppServerConfig[] updates)
        {
            // The current servers are copied into a list so entries can be added or removed before
            // the array is rebuilt.
            List<MFAppServerConfig> updateList = new List<MFAppServerConfig>(servers);

            if (IsAddCmdlet)
            {
                AddServer(updateList, updates);
            }
            else
            {
                RemoveServer(updateList, updates);
            }

            return updateList.ToArray();
        }

        private static void RemoveServer(List<MFAppServerConfig> serverList, MFAppServerConfig[] servers)
        {
            // Servers are matched by ServerUid, and at most one matching entry is removed per
            // update; uids not in the list are ignored. For example, current A,B with updates B,C
            // gives A.
            foreach (MFAppServerConfig server in servers)
            {
                MFAppServerConfig existing = null;
                foreach (MFAppServerConfig check in serverList)
                {
                    if (check.ServerUid == server.ServerUid)
                    {
                        existing = check;
                        break;
                    }
                }
                if (existing != null)
                {
                    serverList.Remove(existing);
                }
            }
        }

        private static void AddServer(List<MFAppServerConfig> serverList, MFAppServerConfig[] servers)
        {
            // Only updates whose ServerUid is not yet in the list are appended, and existing
            // entries keep their current settings. For example, current A,B with updates B,C gives
            // A,B,C, with B unchanged. A uid repeated within the updates is added once, because
            // the first copy is already in the list when the second is checked.
            foreach (MFAppServerConfig server in servers)
            {
                bool exist = false;
                foreach (MFAppServerConfig check in serverList)
                {
                    if (check.ServerUid == server.ServerUid)
                    {
                        exist = true;
                        break;
                    }
                }
                if (!exist)
                {
                    serverList.Add(server);
                }
            }
        }

    }
}
