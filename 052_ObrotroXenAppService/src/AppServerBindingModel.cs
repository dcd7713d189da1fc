/*
 * Reads and rewrites the initial program and working directory that a published application stores
 * for each server it is bound to, with results and errors collected through the inherited Handler.
 * Reads look the application up by browser name and turn each server table entry into an
 * XAApplicationServerBinding, resolving the server UID to a name. Writes reread the application,
 * find the entry for the binding's server by UID, patch it, recompute two flag bits, and pass the
 * whole server table to SetAppServer. SetAppServer picks a write path by application type, and
 * both paths call WriteApplicationV7. A failing item records an error and is skipped; only a null
 * names array throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obrotro.XenApp.Commands;
using Obrotro.IMA.Interop;
using Obrotro.IMA;

namespace Obrotro.XenApp.Service
{
    internal class AppServerBindingModel : TraceModel<XAApplicationServerBinding>
    {
        public AppServerBindingModel(string msg)
            : base(msg)
        {
        }

        /// <summary>
        /// Packages the bindings gathered so far with the errors Handler has recorded, so it is
        /// read after the Get methods have run.
        /// </summary>
        public GetAppServerBindingResults GetAppResults
        {
            get
            {
                return new GetAppServerBindingResults()
                {
                    Bindings = this.Items,
                    ErrorItems = Handler.Errors
                };
            }
        }

        internal void GetAppServerBindings(string[] names)
        {
            if (names == null)
            {
                throw new System.ArgumentNullException("names");
            }

            // Bindings for each name are appended in the order of the names; a name that cannot be
            // read adds an error and contributes nothing, and the loop moves on to the next name.
            foreach (string name in names)
            {
                AddRange(GetAppServerBindingsByName(name));
            }
        }

        /// <summary>
        /// Each binding is written on its own, so one failure does not stop the rest. Only bindings
        /// whose write succeeds are reported as pass-through items. The same commandLine and
        /// workingDir apply to every binding.
        /// </summary>
        internal void SetAppServerBindings(XAApplicationServerBinding[] bindings, string commandLine, string workingDir)
        {
            foreach (XAApplicationServerBinding binding in bindings)
            {
                if (SetAppServerBindings(binding, commandLine, workingDir))
                {
                    Handler.AddPassThruItem(binding.ToString());
                }
            }
        }

        /// <summary>
        /// This is an iterator, so the read and any error it records happen only when the caller
        /// enumerates the sequence. An application with no server table yields nothing and records
        /// no error.
        /// </summary>
        internal IEnumerable<XAApplicationServerBinding> GetAppServerBindingsByName(string name)
        {
            MFAppDetailsV5 appDetails;
            if (!Handler.CheckImaError(ImaInterop.MFApp.ReadApplicationByBrowserNameV5(name, false, out appDetails),
                LocalizedStrings.ErrorReadingApp(name), "ReadApplicationByBrowserName", name))
            {
                yield break;
            }

            if (appDetails.ServerTable == null || appDetails.ServerTable.Servers == null)
            {
                yield break;
            }

            foreach (MFAppServerConfig srv in appDetails.ServerTable.Servers)
            {
                // GetAppServerBinding returns null when the server UID cannot be resolved, so the
                // sequence can hold a null entry for each such server, next to the error it
                // recorded.
                yield return GetAppServerBinding(name, srv);
            }
        }

        private XAApplicationServerBinding GetAppServerBinding(string browserName, MFAppServerConfig srv)
        {
            string name;
            if (!Handler.CheckImaError(ImaInterop.MFSrv.GetNameByUid(srv.ServerUid, out name),
                LocalizedStrings.CannotFindServerUid(ImaUtil.ToUidString(srv.ServerUid)), "MFSrv.GetNameByUid", srv.ServerUid))
            {
                // The binding is dropped here, but the error has already been recorded by
                // CheckImaError.
                return null;
            }
            return new XAApplicationServerBinding()
            {
                ServerName = name,
                BrowserName = browserName,
                CommandLineExecutable = srv.InitialProgram,
                WorkingDirectory = srv.WorkingDirectory
            };
        }

        /// <summary>
        /// The application is read fresh for every binding, so the patch applies to its stored
        /// state at that moment. A zero UID from GetServerUid counts as an unknown server and ends
        /// the write with false.
        /// </summary>
        private bool SetAppServerBindings(XAApplicationServerBinding binding, string commandLine, string workingDir)
        {
            string name = binding.BrowserName;

            MFAppDetailsV5 appDetails;
            if (!Handler.CheckImaError(ImaInterop.MFApp.ReadApplicationByBrowserNameV5(name, false, out appDetails),
                LocalizedStrings.ErrorReadingApp(name), "ReadApplicationByBrowserName", name))
            {
                return false;
            }

            if (appDetails.ServerTable == null || appDetails.ServerTable.Servers == null)
            {
                return false;
            }

            ulong serverUid = ServerConverter.GetServerUid(binding.ServerName, Handler);
            if (serverUid == 0)
            {
                return false;
            }

            // Only the first entry with a matching UID is patched. The null check means the entry
            // is a reference, so changing existingServer changes the element inside
            // appDetails.ServerTable.Servers, which is the array written back below.
            MFAppServerConfig existingServer = appDetails.ServerTable.Servers
                .Where(s => s.ServerUid == serverUid)
                .FirstOrDefault();

            if (existingServer == null)
            {
                Handler.AddError(
                    LocalizedStrings.CannotFindServerBinding(name),
                     "ReadApplicationByBrowserName",
                    ImaUtil.ImaResultEntryNotFound, binding);
                return false;
            }

            // A null argument keeps the stored value, while an empty string overwrites it with
            // empty and clears the matching flag below.
            if (commandLine != null)
            {
                existingServer.InitialProgram = commandLine;
            }
            if (workingDir != null)
            {
                existingServer.WorkingDirectory = workingDir;
            }

            // The flags follow the final values: mask 2 is set when InitialProgram is non-empty
            // and mask 1 when WorkingDirectory is non-empty. Example: commandLine "app.exe" with
            // an empty working directory sets 2 and clears 1.
            existingServer.Settings = MiscConverter.SetFlag(existingServer.Settings,
                !string.IsNullOrEmpty(existingServer.InitialProgram),
                2u);
            existingServer.Settings = MiscConverter.SetFlag(existingServer.Settings,
               !string.IsNullOrEmpty(existingServer.WorkingDirectory),
               1u);

            // The whole table goes to the write, untouched entries included, so the application's
            // other server bindings are kept.
            return SetAppServer(binding.BrowserName, appDetails.ServerTable);
        }

        /// <summary>
        /// Dispatches the write by application type. Installed and server desktop apps use the
        /// installed path, and the three streamed types use the streamed path. Any other type
        /// records an error and returns false.
        /// </summary>
        private bool SetAppServer(string name, MFAppDetailsServerTable serverTable)
        {
            // The application is looked up again by browser name to get its ID and type; a null
            // result ends the write with false.
            ImaCommonAppDetailsV1 currentApp = AppConverter.GetCommonApp(name, Handler);
            if (currentApp == null)
            {
                return false;
            }

            ulong appId = currentApp.App.ApplicationId;
            ApplicationType type = AppConverter.ToAppType(currentApp.App);
            // The protocol derived from the type is passed on to WriteApplicationV7.
            string protocol = AppConverter.GetAppProtocolByType(type);

            switch (type)
            {
                case ApplicationType.ServerInstalled:
                case ApplicationType.ServerDesktop:
                    return WriteServerInstalledApp(name, appId, protocol, serverTable.Servers, this);

                case ApplicationType.StreamedToClient:
                case ApplicationType.StreamedToClientOrInstalled:
                case ApplicationType.StreamedToClientOrStreamedToServer:
                    return WriteStreamedApp(name, appId, protocol, serverTable.Servers, this);

                default:
                    Handler.AddError(LocalizedStrings.InvalidOperationForAppType, 
                        "SetAppServer", IMAResult.Failure, name);
                    return false;
            }
        }

        /// <summary>
        /// Rebuilds the full stored application details by UID, replaces only the server list, and
        /// writes it back. Unlike the streamed path, it passes true as the fourth argument. The
        /// modified UID and stamp are discarded.
        /// </summary>
        private static bool WriteServerInstalledApp(string name, ulong uid, string protocol, MFAppServerConfig[] updates, TraceModelBase model)
        {
            MFAppDetailsV6 appDetails;

            if (!AppConverter.ToMFApp(null, uid, false, model, out appDetails))
            {
                return false;
            }

            appDetails.App5.ServerTable.Servers = updates;

            ulong modifiedUid;
            string modifiedStamp;
            return model.Handler.CheckImaError(
                    ImaInterop.MFApp.WriteApplicationV7(
                        uid, true, protocol, true, appDetails, out modifiedUid, out modifiedStamp),
                    LocalizedStrings.ErrorWritingApp(name), "MFApp.WriteApplicationV7", name);
        }

        /// <summary>
        /// Same steps as WriteServerInstalledApp, except that the fourth argument to
        /// WriteApplicationV7 is false.
        /// </summary>
        private static bool WriteStreamedApp(string name, ulong uid, string protocol, MFAppServerConfig[] updates, TraceModelBase model)
        {
            MFAppDetailsV6 appDetails;

            if (!AppConverter.ToMFApp(null, uid, false, model, out appDetails))
            {
                return false;
            }
            appDetails.App5.ServerTable.Servers = updates;
           
            ulong modifiedUid;
            string modifiedStamp;
            return model.Handler.CheckImaError(
                    ImaInterop.MFApp.WriteApplicationV7(
                        uid, true, protocol, false, appDetails, out modifiedUid, out modifiedStamp),
                    LocalizedStrings.ErrorWritingApp(name), "MFApp.WriteApplicationV7", name);
        }
    }
}
