#pragma warning disable InconsistentNaming
using System;
using System.Collections.Generic;
using System.Linq;
using Obrotro.XenApp.Commands;

namespace Obrotro.XenApp.Service
{
    /// <summary>
    /// The model for XenApp administrators.
    /// </summary>
    internal class AdministratorModel : TraceModel<XAAdministrator>
    {
        /// <summary>
        /// The user type of a custom administrator.
        /// </summary>
        private const uint CustomAdminUserType = 16;

        /// <summary>
        /// Initializes a new instance of the <see cref="AdministratorModel"/> class.
        /// </summary>
        public AdministratorModel(string msg)
            : base(msg)
        { }

        /// <summary>
        /// Gets the get administrator results.
        /// </summary>
        /// <returns>Internal administrator results object.</returns>
        public GetAdministratorResults GetAdministratorResults
        {
            get
            {
                // This builds a new results object on each read from the items and errors gathered
                // so far.
                return new GetAdministratorResults
                {
                    Administrators = this.Items,
                    ErrorItems = this.Handler.Errors
                };
            }
        }//GetAdministratorResults

        #region Enumeration

        /// <summary>
        /// Enumerates admins by admin objects.
        /// </summary>
        /// <param name="admins">The admins.</param>
        internal void EnumAdminsByObject(XAAdministrator[] admins)
        {
            if (admins == null)
            {
                throw new ArgumentNullException("admins");
            }

            // Only the names are reused. The given objects are looked up again, so the results
            // reflect the farm's current state.
            this.EnumAdminsByName(admins.Select(admin => admin.AdministratorName).ToArray());
        }//EnumAdminsByObject

        /// <summary>
        /// Enumerates admins by admin names.
        /// </summary>
        /// <param name="name">The name.</param>
        internal void EnumAdminsByName(string[] name)
        {
            // Wildcard input filters the full farm list by name, while plain names are resolved
            // one by one.
            if (CommandsService.IsWildcard(name))
            {
                this.AddRange(this.GetAllAdmins(name));
            }
            else
            {
                this.AddRange(this.GetAdminsByName(name));
            }
        }//EnumAdminsByName

        /// <summary>
        /// Enumerates the admins by folder paths.
        /// </summary>
        /// <param name="folders">The folders.</param>
        internal void EnumAdminsByFolder(string[] folders)
        {
            // Get folder UIDs
            foreach (string folderStr in folders)
            {
                // Must be valid
                ulong uid = FolderConverter.GetFolderUid(folderStr, this.Handler);
                if (uid != 0)
                {
                    // Get perm for uid
                    Obrotro.IMA.CapPerm[] perms = null;
                    if (this.Handler.CheckImaError(Obrotro.IMA.Interop.ImaInterop.Group.GetPermissionsForGroup(uid, out perms), LocalizedStrings.ErrorEnumeratingAdministratorsForFolder(folderStr), "GetPermissionsForGroup", folderStr))
                    {
                        // Admin UIDs are flattened across all permission entries of this folder
                        // and de-duplicated for that folder only. An admin on two of the given
                        // folders is added once for each.
                        foreach (ulong id in perms.SelectMany(perm => perm.AdminUids,
                                                              (perm, adminUid) => adminUid).Distinct())
                        {
                            // A UID that cannot be read back is skipped. The error is recorded by
                            // the handler.
                            XAAdministrator admin = GetAdminByUid(id, this.Handler);
                            if (admin != null)
                            {
                                this.Add(admin);
                            }
                        }
                    }
                }
            }
        }//EnumAdminsByFolder

        /// <summary>
        /// Gets the current admin determined or returns display an error if this cannot be determined.
        /// </summary>
        internal void GetCurrentAdmin()
        {
            uint type;
            uint[] xenAppPrivields = null;
            if (this.Handler.CheckImaError(Obrotro.IMA.Interop.ImaInterop.ImaSystem.GetObrotroAdminType(out type, out xenAppPrivields), LocalizedStrings.ErrorReadingCurrentAdminData, "GetObrotroAdminType", null))
            {
                Obrotro.IMA.ImaFolderTask[] folders = null;
                // Folder tasks are fetched only for custom admins. If that fetch fails, no current
                // admin is added.
                if (type == CustomAdminUserType) // Custom, need the folders too
                {
                    if (!this.Handler.CheckImaError(Obrotro.IMA.Interop.ImaInterop.AdminTool.GetPermissionsForCurrentUser(out folders), LocalizedStrings.ErrorReadingCurrentAdminData, "GetPermissionsForCurrentUser", null))
                    {
                        return; // fail
                    }
                }
                else
                {
                    // For non-custom types the privilege list from GetObrotroAdminType is
                    // discarded, so ToFarmPrivileges depends only on the type.
                    xenAppPrivields = null;
                }
                // The name is the account of the running process as DOMAIN\user (the name its
                // Windows identity gives, which exists only on Windows), not the farm's admin record.
                this.Add(new XAAdministrator
                {
                    AdministratorName = Environment.UserDomainName + @"\" + Environment.UserName,
                    AdministratorType = AdministratorConverter.ToObrotroAdminType(type),
                    FarmPrivileges = AdministratorConverter.ToFarmPrivileges(type, xenAppPrivields),
                    FolderPrivileges = AdministratorConverter.ToAdministratorFolders(null, folders, this.Handler),
                });
            }
        }

        #region Internal

        /// <summary>
        /// Gets the admins by name.
        /// </summary>
        /// <param name="names">The names.</param>
        /// <returns></returns>
        private IEnumerable<XAAdministrator> GetAdminsByName(string[] names)
        {

            // This is an iterator, so account resolution and lookups run only when AddRange
            // enumerates it.
            XAAccount[] accts = AccountConverter.GetXAAccountsFromInputStrings(names);
            AccountConverter.ResolveAccountDN(accts, new Obrotro.IMA.ImaCredential(), this.Handler);

            foreach (XAAccount acct in accts)
            {
                // Accounts that fail resolution are left with an empty AccountId and are skipped
                // without a result.
                if (string.IsNullOrEmpty(acct.AccountId)) continue;

                XAAdministrator byName = GetAdminByName(acct.AccountId, acct.AccountDisplayName, this.Handler);

                if (byName != null)
                {
                    yield return byName;
                }
            }
        }//GetAdminsByName

        /// <summary>
        /// Gets the admin account info by name.
        /// </summary>
        /// <param name="dn">The account distinguished name.</param>
        /// <param name="name">The account display name.</param>
        /// <param name="handler">The error handler.</param>
        /// <returns>Account admin</returns>
        private static XAAdministrator GetAdminByName(string dn, string name, ErrorHandler handler)
        {
            ulong uid = AdministratorConverter.ResolveAdminUid(dn, name, handler);
            // A UID of 0 means the name did not resolve, so no privilege read is tried.
            if (uid == 0)
            {
                return null;
            }

            // An account given by id or DN carries no display name, so the farm's name for the UID
            // is used.
            if (string.IsNullOrEmpty(name))
            {
                return GetAdminByUid(uid, handler);
            }

            Obrotro.IMA.ImaAdminUpdateInfo updateInfo;
            if (!handler.CheckImaError(Obrotro.IMA.Interop.ImaInterop.AdminTool.GetPrivilege3(uid, out updateInfo), LocalizedStrings.CannotFindAdministratorName(name), "GetPrivilege3", name))
            {
                return null;
            }

            // The display name passed in is used as the admin's name, not the DN.
            return AdministratorConverter.ToXAAdministrator(name, uid, updateInfo, handler);
        }//GetAdminByName

        /// <summary>
        /// Gets the admins by UID.
        /// </summary>
        /// <param name="uid">The UID.</param>
        /// <param name="handler">The error handler.</param>
        /// <returns>Account admin</returns>
        private static XAAdministrator GetAdminByUid(ulong uid, ErrorHandler handler)
        {
            string dn, disp;
            if (!handler.CheckImaError(Obrotro.IMA.Interop.ImaInterop.AdminTool.GetAdminNameByUid(uid, out dn, out disp), LocalizedStrings.CannotFindAdministratorUid(uid), "GetAdminNameByUID", uid))
            {
                return null;
            }

            Obrotro.IMA.ImaAdminUpdateInfo updateInfo;
            if (!handler.CheckImaError(Obrotro.IMA.Interop.ImaInterop.AdminTool.GetPrivilege3(uid, out updateInfo), LocalizedStrings.CannotFindAdministratorName(disp), "GetPrivilege3", disp))
            {
                return null;
            }

            // The display name returned for the UID becomes the admin's name.
            return AdministratorConverter.ToXAAdministrator(disp, uid, updateInfo, handler);
        }//GetAdminByUid

        /// <summary>
        /// Gets all admins.
        /// </summary>
        /// <param name="wildcards">The wildcards.</param>
        /// <returns>A IEnumerable of filtered items.</returns>
        private IEnumerable<XAAdministrator> GetAllAdmins(string[] wildcards)
        {
            foreach (XAAdministrator admin in GetAllAdmins())
            {
                if (CommandsService.FilterStrings(wildcards, admin.AdministratorName))
                {
                    yield return admin;
                }
            }
        }//GetAllAdmins

        /// <summary>
        /// Gets all admins.
        /// </summary>
        /// <returns>A IEnumerable of filtered items.</returns>
        private IEnumerable<XAAdministrator> GetAllAdmins()
        {
            Obrotro.IMA.ImaAdminEnumInfo[] infos;
            if (!this.Handler.CheckImaError(Obrotro.IMA.Interop.ImaInterop.AdminTool.EnumerateObrotroAdmins2(false, true, out infos), LocalizedStrings.ErrorEnumeratingAdministrators, "EnumerateObrotroAdmins2", null))
            {
                // When enumeration fails, the error is recorded and an empty sequence is returned,
                // so callers just add nothing.
                return new XAAdministrator[0];
            }

            // The result is lazy. Each admin is converted only when the sequence is enumerated,
            // which happens in AddRange.
            return infos.Select(admin => AdministratorConverter.ToXAAdministrator(admin, this.Handler));
        }//GetAllAdmins

        #endregion

        #endregion

        #region Set Admin

        /// <summary>
        /// Gets the accounts from names.
        /// </summary>
        /// <param name="names">The names.</param>
        /// <returns>List of XA accounts to modify.</returns>
        private XAAccount[] GetAccountsFromNames(string[] names)
        {
            XAAccount[] accts = null;
            // Is the "name" an ID string (SID or UID)?

            // This is weird because our GetAdminsByName actually takes DNs, so we return
            // converted values here instead of getting them
            if (CommandsService.IsId(names))
            {
                // ID strings are used as given and skip DN resolution. The display name is the farm's
                // name for the UID, as GetAdminByUid reads it, and is empty for a UID the farm lacks.
                accts = names.Select(a =>
                {
                    string dn, disp;
                    Obrotro.IMA.Interop.ImaInterop.AdminTool.GetAdminNameByUid(Obrotro.IMA.ImaUtil.UidStringToUInt64(a), out dn, out disp);
                    return new XAAccount { AccountId = a, AccountDisplayName = disp };
                }).ToArray();
            }
            else
            {
                // Quick check to see if any names are special 
                // (not valid until we lookup)
                accts = AccountConverter.GetXAAccountsFromInputStrings(names);
                AccountConverter.ResolveAccountDN(accts, new Obrotro.IMA.ImaCredential(), this.Handler);
            }

            return accts;
        }//GetAccountsFromNames

        /// <summary>
        /// Gets the id from account.
        /// </summary>
        /// <param name="acct">The acct.</param>
        /// <returns>An account name or an ID</returns>
        private ulong GetIdFromAccount(XAAccount acct)
        {
            // Against all odds, sometimes an account isn't actually a name, its an ID
            if (CommandsService.IsId(acct.AccountId))
            {
                // This is a shortcut to save us having to convert to a UID later
                return Obrotro.IMA.ImaUtil.UidStringToUInt64(acct.AccountId);
            }

            // Returns 0 when the account cannot be resolved. Every caller treats 0 as "skip this
            // account".
            return AdministratorConverter.ResolveAdminUid(acct.AccountId, acct.AccountDisplayName, this.Handler);
        }//GetIdFromAccount

        /// <summary>
        /// Sets the administrators.
        /// </summary>
        /// <param name="names">The names.</param>
        /// <param name="template">The administrator template.</param>
        /// <param name="isNewAdmin">if set to <c>true</c> [is new admin].</param>
        internal void SetAdmins(string[] names, XAAdministrator template, bool isNewAdmin)
        {
            if (names == null)
            {
                throw new ArgumentNullException("names");
            }

            // Only the first entry's privileges are checked, but they are checked against the
            // folder paths of every entry.
            if (template.FolderPrivileges != null && template.FolderPrivileges.Length > 0)
            {
                if (!this.ValidateFolders(template.FolderPrivileges.Select(p => p.FolderPath).ToArray(), template.FolderPrivileges[0].FolderPrivileges))
                {
                    return;
                }
            }

            XAAccount[] accts = GetAccountsFromNames(names);

            foreach (XAAccount acct in accts)
            {
                if (string.IsNullOrEmpty(acct.AccountId)) continue;

                if (isNewAdmin)
                {
                    // Create the new admin
                    // overwrite the name with what came from the account
                    template.AdministratorName = acct.AccountDisplayName;
                    Obrotro.IMA.ImaAdminCreateInfo info = AdministratorConverter.ToImaAdminCreateInfo(template, this.Handler);

                    // A null info, or one without a user DN, is skipped without a success entry.
                    // Any error is left to ToImaAdminCreateInfo.
                    if (info == null || string.IsNullOrEmpty(info.User.UserDN)) continue;

                    // The admin is created with the folder tasks that ToImaAdminCreateInfo built
                    // from the template's folder privileges.
                    if (!this.Handler.CheckImaError(Obrotro.IMA.Interop.ImaInterop.AdminTool.AddUsers3(new Obrotro.IMA.ImaAdminCreateInfo[] { info }, info.Folders), LocalizedStrings.ErrorCreatingAdministrator(acct.AccountDisplayName), "AddUsers3", acct.AccountDisplayName))
                    {
                        continue;
                    }
                }
                else
                {
                    ulong uid = this.GetIdFromAccount(acct);

                    // Update from template
                    Obrotro.IMA.ImaAdminUpdateInfo before;
                    if (uid == 0 || !this.Handler.CheckImaError(Obrotro.IMA.Interop.ImaInterop.AdminTool.GetPrivilege3(uid, out before), LocalizedStrings.ErrorWritingAdministrator(acct.AccountDisplayName), "GetPrivilege3", acct.AccountDisplayName))
                    {
                        continue;
                    }

                    // The template is merged over the current state read just before, so fields
                    // the template leaves out come from "before".
                    Obrotro.IMA.ImaAdminUpdateInfo updateInfo = AdministratorConverter.ToImaAdminUpdateInfo(template, before, this.Handler);

                    if (updateInfo == null)
                    {
                        continue;
                    }
                    
                    SyncFolderPrivsWithTaskPrivs(updateInfo);

                    if (!this.Handler.CheckImaError(Obrotro.IMA.Interop.ImaInterop.AdminTool.SetPrivilege3(uid, updateInfo), LocalizedStrings.ErrorWritingAdministrator(acct.AccountDisplayName), "SetPrivilege3", acct.AccountDisplayName))
                    {
                        continue;
                    }
                }

                // Reached only when the create or update call succeeded, because every failure
                // path continues first.
                this.Handler.AddPassThruItem(acct.AccountDisplayName); // report success
            }
        }//SetAdmins

        /// <summary>
        /// Removes the administrators.
        /// </summary>
        /// <param name="names">The names.</param>
        internal void RemoveAdministrators(string[] names)
        {
            if (names == null)
            {
                throw new ArgumentNullException("names");
            }

            XAAccount[] accts = GetAccountsFromNames(names);


            foreach (XAAccount acct in accts)
            {
                if (string.IsNullOrEmpty(acct.AccountId)) continue;

                ulong uid = this.GetIdFromAccount(acct);

                if (uid == 0) // could not get ID from account
                    continue;

                // Each admin is deleted in a separate call, so one failure does not stop the rest.
                if (this.Handler.CheckImaError(Obrotro.IMA.Interop.ImaInterop.AdminTool.DeleteUser(new ulong[] { uid }), LocalizedStrings.ErrorRemovingAdministrator(acct.AccountDisplayName), "DeleteUser", acct.AccountDisplayName))
                {
                    this.Handler.AddPassThruItem(acct.AccountDisplayName); // report success
                }
            }
        }//RemoveAdministrators

        /// <summary>
        /// Sets the admin privilege from farm privs.
        /// </summary>
        /// <param name="names">The names.</param>
        /// <param name="farmPrivs">The farm privs.</param>
        /// <param name="isAdd">if set to <c>true</c> [is add].</param>
        internal void SetAdminPrivilege(string[] names, FarmPrivilege[] farmPrivs, bool isAdd)
        {
            // Validate parms
            if (names == null)
            {
                throw new ArgumentNullException("names");
            }

            // Convert to prebitmask form
            uint[] privs = farmPrivs.Where(p => p != FarmPrivilege.Unknown).Select(p => new {p, priv = AdministratorConverter.ToImaFarmPrivilege(p)})
                                                                        .Where(a => a.priv != 0)
                                                                        .Select(a => a.priv).ToArray();

            // Look up accounts and ids
            XAAccount[] accts = GetAccountsFromNames(names);


            // GetAccountsFromNames has already resolved names, and this resolves the accounts a
            // second time. For ID input it runs over accounts that already have their AccountId.
            AccountConverter.ResolveAccountDN(accts, new Obrotro.IMA.ImaCredential(), this.Handler);

            // Do each one
            foreach (XAAccount acct in accts)
            {
                if (string.IsNullOrEmpty(acct.AccountId)) continue;

                ulong uid = this.GetIdFromAccount(acct);

                if (uid == 0) continue;

                // Get before state
                Obrotro.IMA.ImaAdminUpdateInfo setAdmin;
                if (this.Handler.CheckImaError(Obrotro.IMA.Interop.ImaInterop.AdminTool.GetPrivilege3(uid, out setAdmin), LocalizedStrings.ErrorWritingAdministrator(acct.AccountDisplayName), "GetPrivilege3", acct.AccountDisplayName))
                {
                    // Disallow for non-custom
                    if (setAdmin.Info.UserType != CustomAdminUserType)
                    {
                        this.Handler.AddError(LocalizedStrings.ErrorAdminIsNotCustom(acct.AccountDisplayName), "GetPrivilege3", Obrotro.IMA.IMAResult.Failure, acct.AccountDisplayName);
                        continue;
                    }

                    // Apply privs
                    setAdmin.Info.Privileges = ApplyPrivileges(setAdmin.Info.Privileges, privs, isAdd);

                    SyncFolderPrivsWithTaskPrivs(setAdmin);

                    // Write update
                    if (this.Handler.CheckImaError(Obrotro.IMA.Interop.ImaInterop.AdminTool.SetPrivilege3(uid, setAdmin), LocalizedStrings.ErrorWritingAdministrator(acct.AccountDisplayName), "SetPrivilege3", acct.AccountDisplayName))
                    {
                        // Success is reported with AccountId here and in the folder overload,
                        // whereas SetAdmins and RemoveAdministrators report AccountDisplayName.
                        this.Handler.AddPassThruItem(acct.AccountId);
                    }
                }
            }
        }//SetAdminPrivilege

        /// <summary>
        /// Validates the folders.
        /// <param name="folders">The folders.</param>
        /// <param name="privs">The privs.</param>
        /// </summary>
        /// <returns>Whether the folders are valid</returns>
        internal bool ValidateFolders(string[] folders, FolderPrivilege[] privs)
        {
            // All folders must be the same type
            string folderType = null;
            // The first folder's root sets the type, and every later folder must share it. If
            // folders is empty, folderType stays null, and then only None passes the privilege
            // check below.
            foreach (string folder in folders)
            {
                string rootFolder = FolderConverter.GetRootFolder(folder, this.Handler);

                // GetRootFolder returned null. No error is added here.
                if (rootFolder == null)
                {
                    return false;
                }

                if (folderType == null)
                {
                    folderType = rootFolder;
                }
                else if (rootFolder != folderType)
                {
                    this.Handler.AddError(LocalizedStrings.ErrorAllFoldersMustBeOfSameType, "ValidateFolders", Obrotro.IMA.IMAResult.Failure, folders);
                    return false;
                }
            }

            // Only the first rejected privilege is reported, and the method stops at it.
            foreach (FolderPrivilege priv in privs)
            {
                if (!ValidatePrivilegeType(priv, folderType))
                {
                    this.Handler.AddError(LocalizedStrings.ErrorInvalidFolderPermission(priv.ToString()), "", Obrotro.IMA.IMAResult.Failure, priv);
                    return false;
                }
            }

            return true;
        }//ValidateFolders

        /// <summary>
        /// Checks that a privilege fits the root folder type found by ValidateFolders. None fits
        /// any type, including a null type. Server privileges fit both the "Servers" and
        /// "Applications" roots. Any value not listed is rejected.
        /// </summary>
        private static bool ValidatePrivilegeType(FolderPrivilege priv, string folderType)
        {
            switch (priv)
            {
                case FolderPrivilege.Unknown:
                    return true;
                case FolderPrivilege.ViewApplications:
                case FolderPrivilege.EditApplications:
                case FolderPrivilege.TerminateProcessApplication:
                    return folderType == "Applications";
                case FolderPrivilege.AssignApplicationsToServers:
                case FolderPrivilege.ViewServers:
                case FolderPrivilege.EditOtherServerSettings:
                case FolderPrivilege.RemoveServer:
                case FolderPrivilege.TerminateProcess:
                    return folderType == "Servers";
                case FolderPrivilege.ViewWorkerGroups:
                case FolderPrivilege.AssignApplicationsToWorkerGroups:
                    return folderType == "WorkerGroups";
                case FolderPrivilege.ViewSessions:
                case FolderPrivilege.ConnectSessions:
                case FolderPrivilege.DisconnectSessions:
                case FolderPrivilege.LogOffSessions:
                case FolderPrivilege.ResetSessions:
                case FolderPrivilege.SendMessages:
                    return folderType == "Servers" || folderType == "Applications";
                // A new FolderPrivilege member must be added to a case above, or every request
                // that uses it fails validation.
                default:
                    return false;
            }
        }//ValidatePrivilegeType

        /// <summary>
        /// Sets the admin privilege from folder privs.
        /// </summary>
        /// <param name="names">The names.</param>
        /// <param name="folderPrivs">The folder privs.</param>
        /// <param name="folders">The folders.</param>
        /// <param name="isAdd">if set to <c>true</c> [is add].</param>
        internal void SetAdminPrivilege(string[] names, FolderPrivilege[] folderPrivs, string[] folders, bool isAdd)
        {
            // Validate parms
            if (names == null)
            {
                throw new ArgumentNullException("names");
            }

            // Validation runs before any account lookup, so a bad folder set fails the whole call
            // and nothing is written.
            if (!this.ValidateFolders(folders, folderPrivs)) return;

            // Convert to prebitmask form
            uint[] privs = folderPrivs.Where(p => p != FolderPrivilege.Unknown).Select(p => new { p, priv = AdministratorConverter.ToImaFolderPrivilege(p) })
                                                                            .Where(a => a.priv != 0)
                                                                            .Select(a => a.priv).ToArray();

            // Look up accounts and ids
            XAAccount[] accts = GetAccountsFromNames(names);

            AccountConverter.ResolveAccountDN(accts, new Obrotro.IMA.ImaCredential(), this.Handler);

            // Do each one
            foreach (XAAccount acct in accts)
            {
                if (string.IsNullOrEmpty(acct.AccountId)) continue;

                ulong uid = this.GetIdFromAccount(acct);

                if (uid == 0) continue;

                // Get before state
                Obrotro.IMA.ImaAdminUpdateInfo setAdmin;
                if (this.Handler.CheckImaError(Obrotro.IMA.Interop.ImaInterop.AdminTool.GetPrivilege3(uid, out setAdmin), LocalizedStrings.ErrorWritingAdministrator(acct.AccountDisplayName), "GetPrivilege3", acct.AccountDisplayName))
                {
                    // Exit with error for non-custom
                    if (setAdmin.Info.UserType != CustomAdminUserType)
                    {
                        this.Handler.AddError(LocalizedStrings.ErrorAdminIsNotCustom(acct.AccountDisplayName), "GetPrivilege3", Obrotro.IMA.IMAResult.Failure, acct.AccountDisplayName);
                        continue;
                    }
                    var folderTasks = new List<Obrotro.IMA.ImaFolderTask>();
                    // Get folder UIds
                    foreach (string folderStr in folders)
                    {
                        // A folder path that does not resolve (UID 0) is skipped for this account.
                        // Other folders are still applied.
                        ulong folderUid = FolderConverter.GetFolderUid(folderStr, this.Handler);
                        // For each folder UID, check and see if its present, if its present, modify it, if not add it
                        if (folderUid != 0)
                        {
                            Obrotro.IMA.ImaFolderTask folder = setAdmin.Folders.Where(f => f.FolderUid == folderUid).FirstOrDefault();
                            // A folder is appended only when adding. Removing from a folder the
                            // admin has no tasks on is reported as an error, but the other folders
                            // are still written.
                            if (folder == null) // Add the folder
                            {
                                if (isAdd) // Remove means that there's nothing to do
                                {
                                    folderTasks.Add(new Obrotro.IMA.ImaFolderTask { FolderUid = folderUid, TaskArray = privs });
                                }
                                else
                                {
                                    this.Handler.AddError(LocalizedStrings.CannotFindAdminFolder(folderStr), "GetPrivilege3",
                                            Obrotro.IMA.ImaUtil.ImaResultEntryNotFound, folderStr);
                                }
                            }
                            else
                            {
                                // Apply privs
                                folder.TaskArray = ApplyPrivileges(folder.TaskArray, privs, isAdd);
                            }
                        }
                    }

                    // New folders are appended after the existing ones, so existing entries keep
                    // their order.
                    if (folderTasks.Count > 0)
                    {
                        var folderTaskList = new List<Obrotro.IMA.ImaFolderTask>(setAdmin.Folders);
                        folderTaskList.AddRange(folderTasks);
                        setAdmin.Folders = folderTaskList.ToArray();
                    }

                    SyncFolderPrivsWithTaskPrivs(setAdmin);

                    // Write update
                    if (this.Handler.CheckImaError(Obrotro.IMA.Interop.ImaInterop.AdminTool.SetPrivilege3(uid, setAdmin), LocalizedStrings.ErrorWritingAdministrator(acct.AccountDisplayName), "SetPrivilege3", acct.AccountDisplayName))
                    {
                        this.Handler.AddPassThruItem(acct.AccountId);
                    }
                }
            }
        }

        /// <summary>
        /// Folder task privileges are merged into the admin's main privilege list as an add-only
        /// union. The main list is never reduced here, so a privilege withdrawn from a folder stays
        /// in the main list. Every path calls this just before SetPrivilege3.
        /// </summary>
        private static void SyncFolderPrivsWithTaskPrivs(Obrotro.IMA.ImaAdminUpdateInfo setAdmin)
        {
            // Need to make sure that the folder privs are aggregated into main - 
            foreach (Obrotro.IMA.ImaFolderTask task in setAdmin.Folders)
            {
                // Because isAdd is always true, each folder's tasks are only merged in. For
                // example, main {1} with folders {2} and {1,3} becomes {1,2,3}.
                setAdmin.Info.Privileges = ApplyPrivileges(setAdmin.Info.Privileges, task.TaskArray, true);
            }
        }

        /// <summary>
        /// Applies the privileges.
        /// </summary>
        /// <param name="orig">The orig.</param>
        /// <param name="privs">The privs.</param>
        /// <param name="isAdd">if set to <c>true</c> [is add].</param>
        /// <returns></returns>
        private static uint[] ApplyPrivileges(uint[] orig, uint[] privs, bool isAdd)
        {
            var newPriv = new List<uint>(orig);

            if (isAdd)
            {
                foreach (uint priv in privs)
                {
                    if (!newPriv.Contains(priv))
                    {
                        newPriv.Add(priv);
                    }
                }
            }
            else
            {
                foreach (uint priv in privs)
                {
                    if (newPriv.Contains(priv))
                    {
                        // List.Remove drops only the first match, so a value stored twice in orig
                        // would leave one copy behind.
                        newPriv.Remove(priv);
                    }
                }
            }

            return newPriv.ToArray();
        }//ApplyPrivileges
        #endregion
    }
}
