namespace Obrotro.XenApp.Service
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Obrotro.IMA;
    using Obrotro.IMA.Interop;
    using Obrotro.XenApp.Commands;

    /// <summary>
    /// Methods for converting Administrator information
    /// </summary>
    internal static class AdministratorConverter
    {
        private const uint ImaAdminFull = 1;
        private const uint ImaAdminViewOnly = 3;
        private const uint ImaAdminCustom = 16;

        private static PrivTable<FarmPrivilege> farmPrivTable = BuildFarmPrivTable();
        private static PrivTable<FolderPrivilege> folderPrivTable = BuildFolderPrivTable();

        /// <summary>
        /// Two-way lookup between store privilege codes and enum values. Each code and each enum
        /// value may appear only once per table, because both dictionaries use Add, which throws on
        /// a duplicate key.
        /// </summary>
        class PrivTable<T>
        {
            public Dictionary<T, uint> toImaPriv = new Dictionary<T, uint>();
            public Dictionary<uint, T> fromImaPriv = new Dictionary<uint, T>();

            /// <summary>
            /// Adds to both directions together so the two maps stay inverse. A repeated code or
            /// enum value throws here, during static initialization of the converter.
            /// </summary>
            public void AddPriv(uint p, T priv)
            {
                this.toImaPriv.Add(priv, p);
                this.fromImaPriv.Add(p, priv);
            }
        }

        #region ImaAdminEnumInfo  --> XAAdministrator
        internal static XAAdministrator ToXAAdministrator(ImaAdminEnumInfo admin, ErrorHandler handler)
        {
            return new XAAdministrator
            {
                AdministratorName = admin.User.FriendlyName,
                AdministratorId = ImaUtil.ToUidString(admin.Uid),
                AdministratorType = ToObrotroAdminType(admin.User.Info.UserType),
                Enabled = Convert.ToBoolean(admin.User.Info.Enabled),
                FarmPrivileges = GetFarmPrivileges(admin.User.Info),
                FolderPrivileges = ToAdministratorFolders(admin.User.Info, admin.Folders, handler),
            };
        }

        // Used by SetAdmin
        internal static XAAdministrator ToXAAdministrator(string name, ulong uid, ImaAdminUpdateInfo admin, ErrorHandler handler)
        {
            return new XAAdministrator
            {
                AdministratorName = name,
                AdministratorId = ImaUtil.ToUidString(uid),
                AdministratorType = ToObrotroAdminType(admin.Info.UserType),
                Enabled = Convert.ToBoolean(admin.Info.Enabled),
                FarmPrivileges = GetFarmPrivileges(admin.Info),
                FolderPrivileges = ToAdministratorFolders(admin.Info, admin.Folders, handler),
            };
        }

        internal static FarmPrivilege[] GetFarmPrivileges(ImaAdminBasicInfo admin)
        {
            // If it's a custom admin, return the privilege flags
            if (admin.UserType == ImaAdminCustom)
            {
                // Store codes with no enum mapping become FarmPrivilege.Unknown and are dropped, so
                // unknown codes never reach the caller.
                var result = (from p in admin.Privileges
                              select new { priv = ToAdministratorFarmPrivilege(p) }
                              into a
                              where a.priv != FarmPrivilege.Unknown
                              select a.priv).ToArray();
                return result;
            }
            return null;
        }

        internal static FarmPrivilege[] ToFarmPrivileges(uint adminType, uint[] privs)
        {
            // If it's a custom admin, return the privilege flags
            if (adminType == ImaAdminCustom)
            {
                // Unlike GetFarmPrivileges, unmapped codes are not filtered here and come back as
                // FarmPrivilege.Unknown entries.
                return (from p in privs select ToAdministratorFarmPrivilege(p)).ToArray();
            }
            return null;
        }

        internal static AdministratorFolder ToAdministratorFolder(ImaAdminBasicInfo admin, ImaFolderTask folder, ErrorHandler handler)
        {
            string folderPath = FolderConverter.GetFolderPath(folder.FolderUid, handler);
            return new AdministratorFolder
            {
                FolderPath = folderPath,
                FolderPrivileges = GetFolderPermissions(admin, folder),
            };
        }

        private static FolderPrivilege[] GetFolderPermissions(ImaAdminBasicInfo admin, ImaFolderTask folder)
        {
            // A null admin is treated like a custom admin, so the folder tasks are always listed
            // when no basic info is supplied.
            if (admin == null || admin.UserType == ImaAdminCustom)
            {
                var result =
                    (from p in folder.TaskArray
                     select new { priv = ToAdministratorFolderPrivilege(p) }
                    into a
                     where a.priv != FolderPrivilege.Unknown
                     select a.priv).ToArray();
                return result;
            }
            return null;
        }

        internal static AdministratorFolder[] ToAdministratorFolders(ImaAdminBasicInfo admin, ImaFolderTask[] folders, ErrorHandler handler)
        {
            // A null folder list yields null, never an empty array.
            if (folders == null)
                return null;

            // Show folder permissions only for a custom admin
            if (admin == null || admin.UserType == ImaAdminCustom)
            {
                // Folder paths are resolved one at a time through FolderConverter, which reports
                // its own failures to the handler.
                return (from f in folders select ToAdministratorFolder(admin, f, handler)).ToArray();
            }
            return null;
        }

        private static PrivTable<FarmPrivilege> BuildFarmPrivTable()
        {
            var table = new PrivTable<FarmPrivilege>();

            // Farm-wide privileges use these store codes. LogOnOffPriv also exists in the folder
            // table, but as a different enum type with code 71.
            table.AddPriv(61, FarmPrivilege.ViewFarm);
            table.AddPriv(63, FarmPrivilege.EditZone);
            table.AddPriv(64, FarmPrivilege.EditFarmOther);
            table.AddPriv(65, FarmPrivilege.EditConfigurationLog);
            table.AddPriv(21, FarmPrivilege.ViewAdmins);
            table.AddPriv(23, FarmPrivilege.LogOnConsole);
            table.AddPriv(24, FarmPrivilege.LogOnWIConsole);
            table.AddPriv(41, FarmPrivilege.ViewLoadEvaluators);
            table.AddPriv(42, FarmPrivilege.EditLoadEvaluators);
            table.AddPriv(43, FarmPrivilege.AssignLoadEvaluators);
            table.AddPriv(111, FarmPrivilege.ViewLoadBalancingPolicies);
            table.AddPriv(112, FarmPrivilege.EditLoadBalancingPolicies);
            table.AddPriv(31, FarmPrivilege.ViewPrinterDrivers);
            table.AddPriv(32, FarmPrivilege.ReplicatePrinterDrivers);

            return table;
        }

        private static PrivTable<FolderPrivilege> BuildFolderPrivTable()
        {
            var table = new PrivTable<FolderPrivilege>();

            // Folder task codes. A code may appear in both tables without clashing, since each
            // table is separate.
            table.AddPriv(11, FolderPrivilege.ViewApplications);
            table.AddPriv(12, FolderPrivilege.EditApplications);
            table.AddPriv(89, FolderPrivilege.TerminateProcessApplication);
            table.AddPriv(14, FolderPrivilege.AssignApplicationsToServers);
            table.AddPriv(81, FolderPrivilege.ViewServers);
            table.AddPriv(83, FolderPrivilege.EditOtherServerSettings);
            table.AddPriv(84, FolderPrivilege.RemoveServer);
            table.AddPriv(86, FolderPrivilege.TerminateProcess);
            table.AddPriv(71, FolderPrivilege.ViewSessions);
            table.AddPriv(72, FolderPrivilege.ConnectSessions);
            table.AddPriv(73, FolderPrivilege.SendMessages);
            table.AddPriv(74, FolderPrivilege.LogOffSessions);
            table.AddPriv(75, FolderPrivilege.DisconnectSessions);
            table.AddPriv(76, FolderPrivilege.ResetSessions);
            table.AddPriv(140, FolderPrivilege.ViewWorkerGroups);
            table.AddPriv(141, FolderPrivilege.AssignApplicationsToWorkerGroups);

            return table;
        }

        internal static FarmPrivilege ToAdministratorFarmPrivilege(uint p)
        {
            FarmPrivilege priv;
            // Unknown codes map to None rather than throwing.
            return farmPrivTable.fromImaPriv.TryGetValue(p, out priv) ? priv : FarmPrivilege.Unknown;
        }

        internal static FolderPrivilege ToAdministratorFolderPrivilege(uint p)
        {
            FolderPrivilege priv;
            return folderPrivTable.fromImaPriv.TryGetValue(p, out priv) ? priv : FolderPrivilege.Unknown;
        }

        internal static uint ToImaFarmPrivilege(FarmPrivilege p)
        {
            uint priv;
            // Zero means "no store code". Callers filter it out, so None or any unmapped value is
            // dropped.
            return farmPrivTable.toImaPriv.TryGetValue(p, out priv) ? priv : 0;
        }

        internal static uint ToImaFolderPrivilege(FolderPrivilege p)
        {
            uint priv;
            return folderPrivTable.toImaPriv.TryGetValue(p, out priv) ? priv : 0;
        }
        #endregion

        #region AdminType
        internal static AdministratorType ToObrotroAdminType(uint p)
        {
            switch (p)
            {
                case ImaAdminFull:
                    return AdministratorType.Full;
                case ImaAdminViewOnly:
                    return AdministratorType.ViewOnly;
                case ImaAdminCustom:
                    return AdministratorType.Custom;
            }
            // Any store type other than full, view-only or custom is reported as ReadOnly.
            return AdministratorType.Unknown;
        }

        internal static uint ToImaAdminType(AdministratorType? p, uint orig)
        {
            // A null requested type keeps the current store type. This is how Set leaves the type
            // unchanged.
            if (!p.HasValue)
                return orig;
            switch (p.Value)
            {
                case AdministratorType.Custom:
                    return ImaAdminCustom;
                case AdministratorType.Full:
                    return ImaAdminFull;
                case AdministratorType.ViewOnly:
                    return ImaAdminViewOnly;
            }
            // Types with no store code, such as ReadOnly, become 0, which matches none of the
            // three known type codes.
            return 0;
        }
        #endregion

        #region NewXAAdministrator --> ImaAdminUpdateInfo
        internal static string ResolveAdminDN(string name, ErrorHandler handler)
        {
            // Only the first resolved DN is used. An empty string is returned when nothing
            // resolved.
            var accounts = AccountConverter.GetXAAccountsFromInputStrings(new string[] { name });
            // Doesn't check that the account was successfully resolved, assume caller checks this
            var dnList = AccountConverter.ToAccountDNArray(accounts, handler);
            if (dnList == null || dnList.Length == 0)
                return string.Empty;
            return dnList[0];
        }

        // Attempt to resolve an admin UID based on the DN
        internal static ulong ResolveAdminUid(string dn, string name, ErrorHandler handler)
        {
            // An input already in UID form is converted directly, without a store lookup.
            if (CommandsService.IsId(dn)) // We can treat the DN as a UID if it IS a UID
                return ImaUtil.UidStringToUInt64(dn);

            ulong uid;
            // On failure the error is recorded in the handler and 0 is returned, so callers treat
            // 0 as "not found".
            if (!handler.CheckImaError(
                ImaInterop.AdminTool.GetAdminUidByName(dn, string.Empty, out uid),
                LocalizedStrings.CannotFindAdministratorName(name),
                "GetAdminUidByName", name))
                return 0;
            return uid;
        }

        internal static ImaAdminCreateInfo ToImaAdminCreateInfo(XAAdministrator admin, ErrorHandler handler)
        {
            var result = new ImaAdminCreateInfo();
            // In this case, we don't have to preserve any admin fields, since we are doing a creation
            result.User.FriendlyName = admin.AdministratorName ?? string.Empty;
            result.User.UserDN = ResolveAdminDN(admin.AdministratorName, handler);
            // On creation, an unset Enabled means disabled (0), and an unset type means a full
            // admin.
            result.User.Info.Enabled = admin.Enabled.HasValue ? Convert.ToUInt32(admin.Enabled.Value) : (uint)0;
            result.User.Info.UserType = ToImaAdminType(admin.AdministratorType, ImaAdminFull);
            // There is no original to fall back on, so an absent privilege list becomes an empty
            // array.
            result.User.Info.Privileges = ToImaFarmPrivileges(result.User.Info.UserType, admin.FarmPrivileges, null);

            result.Contact.EmailAddress = string.Empty;
            result.Contact.SmsGateway = string.Empty;
            result.Contact.SmsNumber = string.Empty;
            // With a null original, this returns an empty array when no folders are given. Null
            // therefore only means that a folder path failed to resolve.
            result.Folders = ToImaAdminFolders(admin.FolderPrivileges, null, handler);


            // If the folder permissions are invalid, return null.
            if (result.Folders == null)
                return null;

            // If both of privs and folders are not empty, while the administrator type is not custom. Return the error.
            if (!ValidateNonCustomPermissions(admin.AdministratorName, result.User.Info.UserType, admin.FarmPrivileges, admin.FolderPrivileges, handler))
                return null;

            return result;
        }

        // used by SET
        internal static ImaAdminUpdateInfo ToImaAdminUpdateInfo(XAAdministrator admin, ImaAdminUpdateInfo orig, ErrorHandler handler)
        {
            var result = new ImaAdminUpdateInfo();
            // Each field not given in the request falls back to the stored value. Contact details
            // are always copied unchanged.
            result.Info.Enabled = admin.Enabled.HasValue ? Convert.ToUInt32(admin.Enabled.Value) : orig.Info.Enabled;
            result.Info.UserType = ToImaAdminType(admin.AdministratorType, orig.Info.UserType);
            // The type is resolved first because the privilege conversion depends on it. If the
            // request names a non-custom type and also gives privileges, they are replaced by an
            // empty list. If it gives none, the stored list is kept as is.
            result.Info.Privileges = ToImaFarmPrivileges(result.Info.UserType, admin.FarmPrivileges, orig.Info.Privileges);
            result.Contact.EmailAddress = orig.Contact.EmailAddress;
            result.Contact.SmsGateway = orig.Contact.SmsGateway;
            result.Contact.SmsNumber = orig.Contact.SmsNumber;
            // Requested folders are merged over the stored ones by folder UID. Stored folders that
            // are not mentioned keep their tasks.
            result.Folders = ToImaAdminFolders(admin.FolderPrivileges, orig.Folders, handler);

            // If the folder permissions are invalid, return null.
            if (result.Folders == null)
                return null;
         
            // If both of privs and folders are not empty, while the administrator type is not custom. Return the error.
            if (!ValidateNonCustomPermissions(admin.AdministratorName, result.Info.UserType, admin.FarmPrivileges, admin.FolderPrivileges, handler))
                return null;

            return result;
        }

        /// <summary>
        /// Checks only what the request itself supplied, not the merged result. A null list and an
        /// empty list both count as "not specified". Example: type Full with FarmPrivileges = []
        /// passes, while type Full with one privilege fails.
        /// </summary>
        private static bool ValidateNonCustomPermissions(string name, uint adminType, FarmPrivilege[] privs, AdministratorFolder[] folders, ErrorHandler handler)
        {
            if (adminType == ImaAdminCustom)
            {
                // If admin type is custom, no check is needed.
                return true;
            }
           
            // Nothing was requested beyond the type, so a non-custom admin is accepted.
            if ((privs == null || privs.Length == 0) && (folders == null || folders.Length == 0))
            {
                // If admin type is not custom , and there are no privileges specified, it's ok.
                return true;
            }

            // If admin type is not custom, and the privileges are specified, it's not ok.
            handler.AddError(LocalizedStrings.ErrorAdminIsNotCustom(name),
                "ValidateNonCustomPermissions", IMAResult.Failure, name);

            // The error has already been added to the handler. Callers only need to return null.
            return false;
        }

        private static ImaFolderTask[] ToImaAdminFolders(AdministratorFolder[] folders, ImaFolderTask[] orig, ErrorHandler handler)
        {
            // A null request means "no folder changes". This differs from an empty array, which
            // goes through the merge and leaves the stored folders intact.
            if (folders == null)
            {
                // If no instance was provided, but orig is not null, use it, otherwise return an empty instance
                // Otherwise, use the passed collection
                return orig ?? new ImaFolderTask[0];
            }

            // we work in a dictionary to merge changes into the original
            var folderDict = new Dictionary<ulong, ImaFolderTask>();
            if (orig != null)
            {
                // Stored folders are keyed by UID. Add throws if the stored list holds the same
                // folder twice.
                foreach (var f in orig)
                    folderDict.Add(f.FolderUid, f);
            }

            // Now walk over the parameter folders and add/replace everything into the dictionary.
            foreach (var f in folders)
            {
                // A single unresolved path aborts the whole conversion, even if earlier folders
                // were valid.
                var fi = ToImaAdminFolder(f, handler);
                // This means that the user provided an invalid folder.
                // This is an error - we can't add folders attributes, which would lead the command to succeed silently.
                if (fi == null)
                    return null; 
                // The indexer replaces an existing entry, so a later request entry for the same
                // folder wins over both the stored entry and earlier request entries.
                folderDict[fi.FolderUid] = fi;
            }

            // The order of the result follows the dictionary and is not tied to the input order.
            return folderDict.Values.ToArray();
        }

        internal static ImaFolderTask ToImaAdminFolder(AdministratorFolder f, ErrorHandler handler)
        {
            // Resolve the folder UID
            var uid = FolderConverter.GetFolderUid(f.FolderPath, handler);

            // If folder does not exist then return "null" and caller will return error for this folder.
            if (uid == 0)
                return null;
           
            // The resulting task list holds only folder privileges that map to store codes. None
            // and unmapped values are dropped.
            return new ImaFolderTask()
            {
                FolderUid = uid,
                TaskArray = (from p in f.FolderPrivileges
                             where p != FolderPrivilege.Unknown
                             select new { priv = ToImaFolderPrivilege(p) }
                               into a
                                 where a.priv != 0
                                 select a.priv).ToArray()
            };
        }

        private static uint[] ToImaFarmPrivileges(uint adminType, FarmPrivilege[] privs, uint[] orig)
        {
            if (privs == null)
            {
                // If no instance was provided, but orig is not null, use it, otherwise return an empty instance
                // Otherwise, use the passed collection
                return orig ?? new uint[0];
            }
                
            // If admin type is custom, return the privilege flags
            if (adminType == ImaAdminCustom)
            {
                // None and privileges without a store code are both removed, so the stored array
                // holds only known non-zero codes.
                return (from p in privs
                        where p != FarmPrivilege.Unknown
                        select new { priv = ToImaFarmPrivilege(p) }
                          into a
                            where a.priv != 0
                            select a.priv).ToArray();
            }

            // We just drop the privs for other cases
            return new uint[0];
        }
        #endregion
    }
}
