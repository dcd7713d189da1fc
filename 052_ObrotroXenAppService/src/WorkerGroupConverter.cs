/*
 * Converts between IMA WorkerGroup records and XAWorkerGroup service objects, and resolves worker
 * groups by name or by UID string. Lookups go through ImaInterop and report failures through
 * ErrorHandler.CheckImaError, returning null or 0 instead of throwing. Reading translates stored
 * SIDs and GUIDs into server-group and OU names, keeping the raw value when translation fails.
 * ApplyChanges translates names back and records each failure as an error. Preference strings of
 * the form "key=value" are rewritten in both directions between worker group UIDs and names.
 */
using System;
using System.Globalization;
using System.Collections;
using System.Collections.Generic;
using System.ServiceModel;
using System.Linq;
using Obrotro.IMA;
using Obrotro.IMA.SubSystems;
using Obrotro.IMA.Interop;
using IMARpcException = Obrotro.IMA.IMAException;
using Obrotro.XenApp.Commands;

namespace Obrotro.XenApp.Service
{
    internal static class WorkerGroupConverter
    {
        /// <summary>
        /// OUs are translated here with no credentials. Folder path and server names are resolved
        /// through the folder and server converters, which may add errors to the handler.
        /// </summary>
        public static XAWorkerGroup ToXAWorkerGroup(WorkerGroup wg, ErrorHandler handler)
        {
            return new XAWorkerGroup
            {
                WorkerGroupName = wg.Data.Name,
                WorkerGroupId = ImaUtil.ToUidString(wg.UID),
                Description = wg.Data.Description,
                FolderPath = FolderConverter.GetFolderPath(wg.Data.FolderID, handler),
                ServerNames = ServerConverter.ResolveServerNames(wg.Data.ServerUIDs, handler),
                ServerGroups = SidsToServerGroups(wg.Data.ServerGroups),
                OUs = GuidsToOUs(wg.Data.OUs, null),
            };
        }

        public static XAWorkerGroup GetWorkerGroupByName(string name, ErrorHandler handler)
        {
            WorkerGroup wg = ResolveWorkerGroup(name, handler);
            if (wg == null)
                return null;

            return ToXAWorkerGroup(wg, handler);
        }

        public static XAWorkerGroup GetWorkerGroupByUid(ulong uid, ErrorHandler handler)
        {
            WorkerGroup wg = ResolveWorkerGroup(uid, handler);
            if (wg == null)
                return null;

            return ToXAWorkerGroup(wg, handler);
        }

        /// <summary>
        /// A name that IsId accepts is parsed as a UID. Any other name costs two IMA calls,
        /// FindWorkerGroupByName and then ReadWorkerGroup, and either call can add an error.
        /// </summary>
        public static WorkerGroup ResolveWorkerGroup(string name, ErrorHandler handler)
        {
            if (CommandsService.IsId(name))
                return ResolveWorkerGroup(ImaUtil.UidStringToUInt64(name), handler);

            ulong uid = 0;
            if (!handler.CheckImaError(ImaInterop.WorkerGroup.FindWorkerGroupByName(name, out uid),
                                       LocalizedStrings.CannotFindWorkerGroupName(name),
                                       "FindWorkerGroupByName", name))
            {
                return null;
            }

            return ResolveWorkerGroup(uid, handler);
        }

        /// <summary>
        /// Returns 0 for a name that cannot be found. An ID string is parsed without checking that
        /// the group exists.
        /// </summary>
        public static ulong ResolveWorkerGroupUid(string name, ErrorHandler handler)
        {
            if (CommandsService.IsId(name))
                return ImaUtil.UidStringToUInt64(name);

            ulong uid = 0;
            if (!handler.CheckImaError(ImaInterop.WorkerGroup.FindWorkerGroupByName(name, out uid),
                                       LocalizedStrings.CannotFindWorkerGroupName(name),
                                       "FindWorkerGroupByName", name))
            {
                return 0;
            }

            return uid;
        }

        /// <summary>
        /// Rewrites each "key=uid" entry to "key=name": "1=&lt;uid of Accounting&gt;" becomes
        /// "1=Accounting". A null array returns null, whereas ResolveWorkerGroupPreferenceUids
        /// returns an empty array.
        /// </summary>
        public static string[] ResolveWorkerGroupPreferences(string[] uids, ErrorHandler handler)
        {
            if (uids == null)
                return null;

            var prefs = new List<string>();
            foreach (var uid in uids)
            {
                // Only entries with exactly one '=' are accepted; "a=b=c" splits into three parts,
                // so it is reported and skipped.
                var values = uid.Split('=');
                if (values.Length != 2)
                {
                    handler.AddError(LocalizedStrings.InvalidPreferenceEntry(uid),
                                     "ResolveWorkerGroupPreferences",
                                     IMAResult.Failure, uid);

                    continue;
                }

                var wgUid = ImaUtil.UidStringToUInt64(values[1]);
                var wg = ResolveWorkerGroup(wgUid, handler);
                // A group that cannot be read is left out of the result; ResolveWorkerGroup has
                // already recorded that error.
                if (wg != null)
                {
                    prefs.Add(String.Format(CultureInfo.InvariantCulture, "{0}={1}", values[0], wg.Data.Name));
                }
            }

            return prefs.ToArray();
        }

        public static WorkerGroup ResolveWorkerGroup(ulong uid, ErrorHandler handler)
        {
            WorkerGroup wg = null;
            if (!handler.CheckImaError(ImaInterop.WorkerGroup.ReadWorkerGroup(uid, out wg),
                                       LocalizedStrings.CannotFindWorkerGroupUid(uid),
                                       "ReadWorkerGroup", uid))
            {
                return null;
            }

            return wg;
        }

        /// <summary>
        /// Lists start as empty arrays and the description as an empty string. UID and FolderID are
        /// not set here.
        /// </summary>
        public static WorkerGroup GetNewImaWorkerGroup(string name)
        {
            var wg = new WorkerGroup();

            wg.Data = new WorkerGroupInfo();
            wg.Data.Name = name;
            wg.Data.Description = "";
            wg.Data.OUs = new string[0];
            wg.Data.ServerGroups = new string[0];
            wg.Data.ServerUIDs = new ulong[0];
            return wg;
        }

        /// <summary>
        /// A null field on the template leaves that field of wg unchanged. Returns true only if
        /// this call added no errors to the handler. Changes are still written to wg when it
        /// returns false, and translated lists may be shorter than the template's because failed
        /// entries are dropped.
        /// </summary>
        public static bool ApplyChanges(WorkerGroup wg, XAWorkerGroup template, ObrotroCredential cred, bool force, ErrorHandler handler)
        {
            // Takes the error count before any changes, so that only errors added by this call
            // affect the result.
            int errors = handler.Errors.Length;

            if (template.WorkerGroupName != null)
                wg.Data.Name = template.WorkerGroupName;

            if (template.Description != null)
                wg.Data.Description = template.Description;

            if (template.OUs != null)
                wg.Data.OUs = OUsToGuids(template.OUs, cred, handler);

            if (template.ServerGroups != null)
                wg.Data.ServerGroups = ServerGroupsToSids(template.ServerGroups, handler);

            if (template.ServerNames != null)
                wg.Data.ServerUIDs = ServerConverter.ToServerUids(template.ServerNames, handler);

            if (template.FolderPath != null)
            {
                ulong uid = FolderConverter.GetWorkerGroupFolderUid(template.FolderPath, force, handler);
                // A folder UID of 0 means the folder could not be resolved, so FolderID keeps its
                // previous value.
                if (uid != 0)
                    wg.Data.FolderID = uid;
            }

            return (handler.Errors.Length == errors);
        }

        /// <summary>
        /// The reverse of ResolveWorkerGroupPreferences: "2=Sales" becomes "2=&lt;UID string of
        /// Sales&gt;". The value may be a name or an ID, because ResolveWorkerGroup(string) accepts
        /// both.
        /// </summary>
        internal static string[] ResolveWorkerGroupPreferenceUids(string[] names, ErrorHandler handler)
        {
            if (names == null)
                return new string[] {};

            var prefs = new List<string>();
            foreach (var name in names)
            {
                var values = name.Split('=');
                if (values.Length != 2)
                {
                    handler.AddError(LocalizedStrings.InvalidPreferenceEntry(name),
                                     "ResolveWorkerGroupPreferenceUids",
                                     IMAResult.Failure, name);

                    continue;
                }

                var wg = ResolveWorkerGroup(values[1], handler);
                if (wg != null)
                {
                    prefs.Add(String.Format(CultureInfo.InvariantCulture, "{0}={1}", values[0], ImaUtil.ToUidString(wg.UID)));
                }
            }

            return prefs.ToArray();
        }

        /// <summary>
        /// Never adds to the handler: a SID that cannot be translated is traced and kept as is, so
        /// the output has one entry per input SID.
        /// </summary>
        static string[] SidsToServerGroups(string[] sids)
        {
            if (sids == null)
                return null;

            List<string> serverGroups = new List<string>();
            foreach (string sid in sids)
            {
                try { serverGroups.Add(ImaInterop.DirectoryServices.SidToServerGroup(sid)); }
                catch (Exception ex)
                {
                    LocalTrace.TraceError(ex.ToString());
                    serverGroups.Add(sid);
                }
            }

            return serverGroups.ToArray();
        }

        /// <summary>
        /// A group that fails to translate is dropped and reported, so the result can be shorter
        /// than the input. Null input gives an empty array.
        /// </summary>
        internal static string[] ServerGroupsToSids(string[] groups, ErrorHandler handler)
        {
            if (groups == null)
                return new string[] { };

            List<string> sids = new List<string>();
            foreach (string group in groups)
            {
                try { sids.Add(ImaInterop.DirectoryServices.ServerGroupToSid(group)); }
                catch (Exception ex)
                {
                    LocalTrace.TraceError(ex.ToString());

                    handler.AddError(LocalizedStrings.ErrorTranslatingGroup(group),
                                     "ServerGroupToSid", IMAResult.Failure,
                                     group);
                }
            }

            return sids.ToArray();
        }

        /// <summary>
        /// Each GUID is translated inside a PerformSecureStringTask callback, which is given the
        /// credential's password, or null when cred is null. A failed translation keeps the GUID
        /// itself.
        /// </summary>
        static string[] GuidsToOUs(string[] guids, ObrotroCredential cred)
        {
            if (guids == null)
                return null;

            List<string> ous = new List<string>();
            foreach (string guid in guids)
            {
                MiscConverter.PerformSecureStringTask(cred == null ? null : cred.Password, (pwd) =>
                    {
                        try { ous.Add(ImaInterop.DirectoryServices.GuidToOU(guid, cred == null ? null : cred.UserName, pwd)); }
                        catch (Exception ex)
                        {
                            LocalTrace.TraceError(ex.ToString());
                            ous.Add(guid);
                        }
                    }
                );
            }

            return ous.ToArray();
        }

        /// <summary>
        /// Failed OUs are omitted from the result. An ArgumentException's own message is passed to
        /// the handler; any other failure gets the generic ErrorTranslatingOU message.
        /// </summary>
        internal static string[] OUsToGuids(string[] ous, ObrotroCredential cred, ErrorHandler handler)
        {
            if (ous == null)
                return new string[] { };

            List<string> guids = new List<string>();
            foreach (string ou in ous)
            {
                MiscConverter.PerformSecureStringTask(cred == null ? null : cred.Password, (pwd) =>
                    {
                        try { guids.Add(ImaInterop.DirectoryServices.OUToGuid(ou, cred == null ? null : cred.UserName, pwd)); }
                        catch (ArgumentException ex)
                        {
                            LocalTrace.TraceError(ex.ToString());

                            handler.AddError(ex.Message,
                                             "OUToGuid", IMAResult.Failure, ou);
                        }
                        catch (Exception ex)
                        {
                            LocalTrace.TraceError(ex.ToString());
                            handler.AddError(LocalizedStrings.ErrorTranslatingOU(ou),
                                             "OUToGuid", IMAResult.Failure, ou);
                        }
                    }
                );
            }

            return guids.ToArray();
        }

        /// <summary>
        /// Any worker group type not listed maps to Unknown.
        /// </summary>
        private static WorkerGroupServerType ToWorkerGroupServerType(WorkerGroupType type)
        {
            switch (type)
            {
                case WorkerGroupType.IndividualServer:
                    return        WorkerGroupServerType.ByFarmServer;
                case WorkerGroupType.OU:
                    return        WorkerGroupServerType.ByOU;
                case WorkerGroupType.ServerGroup:
                    return        WorkerGroupServerType.ByServerGroup;
                default:        return        WorkerGroupServerType.Unknown;
            }
        }

        /// <summary>
        /// This is a lazy sequence. A non-empty Location is treated as an OU GUID and translated
        /// without credentials; if that fails, the raw location is kept.
        /// </summary>
        public static IEnumerable<XAWorkerGroupServer> ToXAWorkerGroupServer(string name, WorkerGroupServer[] wgs)
        {
            foreach(var workerGroupServer in wgs)
            {
                var location = workerGroupServer.Location;

                if (!string.IsNullOrEmpty(location))
                {
                    try
                    {
                        location = ImaInterop.DirectoryServices.GuidToOU (location, null, null);
                    }
                    catch (Exception ex)
                    {
                        LocalTrace.TraceError (ex.ToString ());
                    }
                }

                yield return        new XAWorkerGroupServer
                {
                    OU = location,
                    ServerName = workerGroupServer.Name,
                    WorkerGroupName = name,
                    WorkerGroupServerType = ToWorkerGroupServerType (workerGroupServer.Type),
                };
            }
        }

    }
}
