/*
 * Maps folder paths to IMA folder UIDs and back for the three folder families (application, server
 * and worker group), with a fallback group lookup for paths that match none of them. A path is
 * sorted into a family either by the type encoded in a UID string or by which root name it starts
 * with, and that family picks the ImaInterop call to use. Lookup failures go to the caller's
 * ErrorHandler instead of being returned as results. The Get*FolderUid methods can also create a
 * missing folder when asked to force it, and then look it up again.
 */
using System;
using System.ServiceModel;
using System.Management.Automation;
using Obrotro.XenApp.Commands;
using Obrotro.IMA;
using Obrotro.IMA.Interop;
using Obrotro.IMA.SubSystems;
using Obrotro.XenApp.Service;

namespace Obrotro.XenApp.Service
{
    static class FolderConverter
    {
        /// <summary>
        /// These root names are matched case-insensitively as path prefixes, with or without a
        /// leading '/' or '\', to decide which family a path belongs to.
        /// </summary>
        public const string RootAppFolderDN = "Applications";
        public const string RootServerFolderDN = "Servers";
        public const string RootWorkerGroupFolderDN = "WorkerGroups";

        // Converts an IMA folder to an XAFolder instance
        internal static XAFolder ToXAFolder(string path, ulong uid)
        {
            // The numeric UID is stored in its string form, produced by ImaUtil.ToUidString.
            return new XAFolder { FolderPath = path, FolderId = ImaUtil.ToUidString(uid) };
        }

        public static ulong GetFolderUid(string path, ErrorHandler handler)
        {
            // A UID string is converted directly with no lookup, so its existence is not checked
            // here.
            if (CommandsService.IsId(path))
                return ImaUtil.UidStringToUInt64(path);

            // Families are tested in a fixed order: application, then server, then worker group.
            // Lookups run with force false, so no folder is created. A path under no known root is
            // passed unchanged to the general group lookup.
            ulong uid = 0;
            if (IsApplicationFolder(path))
                uid = GetAppFolderUid(path, false, handler);
            else if (IsServerFolder(path) )
                uid = GetServerFolderUid(path, false, handler);
            else if (IsWorkerGroupFolder(path))
                uid = GetWorkerGroupFolderUid(path, false, handler);
            else
                handler.CheckImaError(ImaInterop.Group.GetUidByName(path, false, out uid), LocalizedStrings.CannotFindFolderPath(path), "GetUidByName", path);

            return uid;
        }

        public static ulong GetAppFolderUid(string folderPath, bool force, ErrorHandler handler)
        {
            if (CommandsService.IsId(folderPath))
                return ImaUtil.UidStringToUInt64(folderPath);

            ulong uid;
            IMAResult res = ImaInterop.ComApp.GetFolderId(folderPath, out uid);
            // A successful call that yields UID 0 is turned into a not-found result, so the
            // handler reports it as a missing folder.
            if (!res.IsError && uid == 0)
                res = ImaUtil.ImaResultNodeNotFound;

            // Creation is tried only when force is set and the path lies under the Applications
            // root. After a successful create the ID is read again; after a failed create the
            // result is set to not found.
            if (res.IsError)
                if (force && IsApplicationFolder(folderPath))
                {
                    if (!FolderModel.CreateAppFolder(folderPath, null, true, handler))
                        res = ImaUtil.ImaResultNodeNotFound;
                    else
                        res = ImaInterop.ComApp.GetFolderId(folderPath, out uid);
                }

            // The UID is returned whether or not the handler reports an error, so on failure it is
            // whatever the last lookup produced, often 0.
            handler.CheckImaError(res, LocalizedStrings.CannotFindFolderPath(folderPath), "ComApp.GetFolderId", folderPath);
            return uid;
        }

        public static ulong GetServerFolderUid(string folderPath, bool force, ErrorHandler handler)
        {
            if (CommandsService.IsId(folderPath))
                return ImaUtil.UidStringToUInt64(folderPath);

            ulong uid;
            IMAResult res = ImaInterop.ComSrv.GetFolderId(folderPath, out uid);
            if (!res.IsError && uid == 0)
                res = ImaUtil.ImaResultNodeNotFound;

            if (res.IsError)
                if (force && IsServerFolder(folderPath))
                {
                    if (!FolderModel.CreateServerFolder(folderPath, null, true, handler))
                        res = ImaUtil.ImaResultNodeNotFound;
                    else
                        res = ImaInterop.ComSrv.GetFolderId(folderPath, out uid);
                }

            handler.CheckImaError(res, LocalizedStrings.CannotFindFolderPath(folderPath), "ComSrv.GetFolderId", folderPath);
            return uid;
        }

        public static ulong GetWorkerGroupFolderUid(string folderPath, bool force, ErrorHandler handler)
        {
            if (CommandsService.IsId(folderPath))
                return ImaUtil.UidStringToUInt64(folderPath);

            // Unlike application and server paths, worker group paths are normalized before both
            // the lookup and any creation.
            folderPath = FolderModel.NormalizePath(folderPath);

            ulong uid;
            IMAResult res = ImaInterop.Group.GetUidByName(folderPath, false, out uid);
            if (!res.IsError && uid == 0)
                res = ImaUtil.ImaResultNodeNotFound;

            if (res.IsError)
                if (force && IsWorkerGroupFolder(folderPath))
                {
                    if (!FolderModel.CreateWorkerGroupFolder(folderPath, null, true, handler))
                        res = ImaUtil.ImaResultNodeNotFound;
                    else
                        res = ImaInterop.Group.GetUidByName(folderPath, false, out uid);
                }

            handler.CheckImaError(res, LocalizedStrings.CannotFindFolderPath(folderPath), "GetUidByName", folderPath);
            return uid;
        }

        public static string GetFolderPath(ulong uid, ErrorHandler handler)
        {
            // The object type encoded in the UID picks the family. A UID of any other type gives
            // null, and nothing is reported to the handler.
            switch (ImaUtil.GetTypeFromUid(uid))
            {
                case ImaUtil.ImaObjectCommonServerFolder: return GetServerFolderPath(uid, handler);
                case ImaUtil.ImaObjectCommonAppFolder: return GetAppFolderPath(uid, handler);
                case ImaUtil.ImaObjectWorkerGroupFolder: return GetWorkerGroupFolderPath(uid, handler);
                default: return null;
            }
        }

        public static string GetServerFolderPath(ulong uid, ErrorHandler handler)
        {
            string path;
            IMAResult res = ImaInterop.ComSrv.GetFolderDN(uid, out path);
            // The path is returned even if the check fails.
            handler.CheckImaError(res, LocalizedStrings.CannotFindFolderUid(uid), "GetFolderDN", uid);

            return path;
        }

        public static string GetAppFolderPath(ulong uid, ErrorHandler handler)
        {
            string path;
            IMAResult res = ImaInterop.ComApp.GetFolderDN(uid, out path);
            handler.CheckImaError(res, LocalizedStrings.CannotFindFolderUid(uid), "GetFolderDN", uid);

            return path;
        }

        public static string GetWorkerGroupFolderPath(ulong uid, ErrorHandler handler)
        {
            WorkerGroupFolder folder;
            IMAResult res = ImaInterop.WorkerGroup.ReadFolder(uid, out folder);

            // Unlike the server and application variants, a failed read returns null here and does
            // not touch the empty folder record.
            if (!handler.CheckImaError(res, LocalizedStrings.CannotFindFolderUid(uid), "ReadFolder", uid))
                return null;

            // For worker group folders, the folder's Name serves as its path.
            return folder.Name;
        }

        static bool IsObrotroFolder(string path, string root)
        {
            // Example: "\servers\East" matches the root "Servers", because the comparison ignores
            // case and allows one leading separator.
            return path.StartsWith(root, StringComparison.OrdinalIgnoreCase)
                || path.StartsWith("/" + root, StringComparison.OrdinalIgnoreCase)
                || path.StartsWith("\\" + root, StringComparison.OrdinalIgnoreCase);
        }

        internal static bool IsApplicationFolder(string path)
        {
            // For a UID string the family comes from the object type inside the UID, not from the
            // text.
            if (CommandsService.IsId(path))
                return ImaUtil.GetTypeFromUid(ImaUtil.UidStringToUInt64(path)) == ImaUtil.ImaObjectCommonAppFolder;

            return IsObrotroFolder(path, RootAppFolderDN);
        }

        internal static bool IsServerFolder(string path)
        {
            if (CommandsService.IsId(path))
                return ImaUtil.GetTypeFromUid(ImaUtil.UidStringToUInt64(path)) == ImaUtil.ImaObjectCommonServerFolder;

            return IsObrotroFolder(path, RootServerFolderDN);
        }

        internal static bool IsWorkerGroupFolder(string path)
        {
            if (CommandsService.IsId(path))
                return ImaUtil.GetTypeFromUid(ImaUtil.UidStringToUInt64(path)) == ImaUtil.ImaObjectWorkerGroupFolder;

            return IsObrotroFolder(path, RootWorkerGroupFolderDN);
        }

        public static bool IsRootFolder(string path, string root)
        {
            if (CommandsService.IsId(path))
                return false;   // A UID is not a root folder

            // Only an exact, case-insensitive match counts, so "Servers/East" is not a root.
            return path.Equals(root, StringComparison.OrdinalIgnoreCase)
                    || path.Equals("/" + root, StringComparison.OrdinalIgnoreCase)
                    || path.Equals("\\" + root, StringComparison.OrdinalIgnoreCase);
        }

        public static string GetParentPath(string path)
        {
            // Either separator counts. "Servers/East/Web" gives "Servers/East", "Servers" gives an
            // empty string, and "/Servers" also gives an empty string because the last separator
            // is at index 0.
            string[] parts = path.Split('/', '\\');
            if (parts.Length == 1)
                return string.Empty;
            else
                return path.Substring(0, path.LastIndexOfAny(new char[] { '/', '\\' }));
        }

        public static ulong GetParentUid(string path, ErrorHandler handler)
        {
            // Errors in resolving the folder itself are reported by GetFolderUid before the parent
            // is looked up.
            ulong uid = GetFolderUid(path, handler);

            // If the path matches no family, the result stays Success and 0 is returned as the
            // parent.
            ulong parentUid = 0;
            IMAResult res = IMAResult.Success;

            if (IsApplicationFolder(path))
                res = ImaInterop.ComApp.GetFolderParent(uid, out parentUid);
            else if (IsServerFolder(path))
                res = ImaInterop.ComSrv.GetFolderParent(uid, out parentUid);
            else if (IsWorkerGroupFolder(path))
            {
                // Worker group folders keep their parent ID in the folder record, so it is read
                // from there instead of through a separate parent query.
                WorkerGroupFolder folder;
                res = ImaInterop.WorkerGroup.ReadFolder(uid, out folder);
                if (!res.IsError)
                    parentUid = folder.ParentFolderID;
            }

            handler.CheckImaError(res, LocalizedStrings.CannotFindFolderUid(uid), "ReadFolder", uid);

            return parentUid;
        }

        public static string GetRootFolder(string path, ErrorHandler handler)
        {
            // This uses the same family order as GetFolderUid. A UID string is classified by its
            // encoded type, and the root name constant is returned instead of a resolved path.
            if (IsApplicationFolder(path))
                return RootAppFolderDN;
            else if (IsServerFolder(path))
                return RootServerFolderDN;
            else if (IsWorkerGroupFolder(path))
                return RootWorkerGroupFolderDN;

            // An unrecognized path is reported through FolderModel, and the caller gets null.
            FolderModel.WriteInvalidFolderError(path, handler);
            return null;
        }
    }
}
