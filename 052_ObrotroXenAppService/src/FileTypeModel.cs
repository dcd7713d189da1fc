using System;
using System.Collections.Generic;
using System.Linq;
using Obrotro.XenApp.Commands;
using Obrotro.IMA;
using Obrotro.IMA.Interop;
using JetBrains.Annotations;

namespace Obrotro.XenApp.Service
{
    #region FileType (GetFileTypeCommand, GetDefaultFileTypeCommand, GetUserFileTypeCommand output)

    /// <summary>
    /// Lists and updates file-type associations, recording per-item errors in Handler rather than
    /// stopping.
    /// </summary>
    internal class FileTypeModel : TraceModel<XAFileType>
    {
        /// <summary>
        /// Type codes compared against ImaUtil.GetTypeFromUid when resolving an app UID in
        /// WriteFileTypes.
        /// </summary>
        private const int ContentType = 9;
        private const int PublishedContentType = 802;
        private const int ApplicationType = 6;

        public FileTypeModel(string msg) : base(msg) { }

        public GetFileTypeResults GetFileTypeResults
        {
            get { return new GetFileTypeResults {FileTypes = Items, ErrorItems = Handler.Errors}; }
        }

        internal void GetFileTypesByFarm(bool associatedOnly)
        {
            ImaFileType[] fileTypes;
            if (Handler.CheckImaError(ImaInterop.ComApp.EnumerateAssociatedFileTypes(false, out fileTypes, associatedOnly), LocalizedStrings.ErrorReadingFileTypesForFarm, "GetFileTypesByFarm"))
                AddRange(Array.ConvertAll(fileTypes, MiscConverter.ToXAFileType));
        }

        internal void GetFileTypesByProgramLocation(string programLocation)
        {
            if (programLocation == null) throw new ArgumentNullException("programLocation");

            ImaFileType[] fileTypes;
            if (Handler.CheckImaError(ImaInterop.ComApp.GetFileTypesByExecutable(programLocation, false, out fileTypes), LocalizedStrings.ErrorReadingFileTypesForLocation(programLocation), "GetFileTypesByProgramLocation", programLocation))
                AddRange(Array.ConvertAll(fileTypes, MiscConverter.ToXAFileType));
        }

        internal void GetFileTypesByProfile(string profileLocation, string profileProgramName)
        {
            AddRange(EnumFileTypesByProfile(MiscConverter.GetFileTypesFromProfile(profileLocation, profileProgramName, false, Handler)));
        }

        internal void GetFileTypesByApp(string[] names)
        {
            if (names == null) throw new ArgumentNullException("names");

            // Duplicates across apps are dropped by file-type name; the first occurrence wins.
            var seen = new HashSet<string>(); 
            foreach (var name in names)
            {
                XAFileType[] fileTypes = null;

                ImaFileType[] imaFileTypes;
                IMAResult ret = ImaInterop.ComApp.GetFileTypesByBrowserName(name, false, out imaFileTypes);
                // A failing name is reported and skipped, so later names are still processed.
                if (Handler.CheckImaError(ret, LocalizedStrings.ErrorReadingApp(name), "GetFileTypesByBrowserName", name))
                    fileTypes = Array.ConvertAll(imaFileTypes, MiscConverter.ToXAFileType);

                if (fileTypes != null)
                    foreach (var ft in fileTypes.Where(ft => !seen.Contains(ft.FileTypeName)))
                    {
                        Add(ft);
                        seen.Add(ft.FileTypeName);
                    }
            }
        }

        /// <summary>
        /// Update profile file type(s).
        /// It supports to create new file type object loally if the specified file type name is not in the server
        /// </summary>
        /// <param name="profileLocation">profile location</param>
        /// <param name="profileProgramName">profile program name</param>
        /// <exception cref="System.ArgumentNullException">location is null</exception>
        /// <exception cref="System.IO.FileNotFoundException">specified ICA file was not found</exception>
        /// <exception cref="Obrotro.XenApp.Commands.XAException">
        /// if there is problem with the INI database and the values cannot be updated
        /// </exception>
        internal void UpdateFileTypesByProfile(string profileLocation, string profileProgramName)
        {
            if (profileLocation == null) throw new ArgumentNullException("profileLocation");

            // The same profile list serves as both the app source and, after de-duplication, the
            // types to update.
            var profFileTypes = MiscConverter.GetFileTypesFromProfile(profileLocation, profileProgramName, false, Handler);

            var staticFileTypes = EnumFileTypesByProfile(profFileTypes).ToArray();
            UpdateProfileFileTypes(profFileTypes, staticFileTypes, Handler);
        }

        /// <summary>
        /// Executes the command using XenAppPowerShellSDK
        /// </summary>
        /// <exception cref="System.ArgumentNullException">if servers is null</exception>        
        internal void UpdateFileTypesByName([NotNull] string[] servers)
        {
            if (servers == null)
                throw new ArgumentNullException("servers");

            foreach (var server in servers)
            {
                // A host ID of 0 means the server could not be resolved; it is skipped and the
                // next server tried.
                var hostId = ServerConverter.ResolveHostId(server, Handler);
                if (hostId != 0)
                {
                    IMAResult ret = ImaInterop.ComApp.UpdateFileTypesFromRegistry(new HostId(hostId));
                    Handler.CheckImaError(ret, LocalizedStrings.ErrorUpdatingFileTypesOnServer(server), "UpdateFileTypesByName", server);
                }
            }
        }

        /// <summary>
        /// Executes the command using XenAppPowerShellSDK
        /// </summary>
        internal void UpdateFileTypesByObject(XAFileType filetype)
        {
            var ft = MiscConverter.ToImaFileTypeFull(filetype);
            // The name is passed through only when the update succeeded.
            if (Handler.CheckImaError(ImaInterop.ComApp.UpdateFileTypeFromAsc(new[] { ft }), LocalizedStrings.ErrorUpdatingFileTypes, "UpdateFileTypeFromAsc", filetype))
                Handler.AddPassThruItem(filetype.FileTypeName);
        }

        // we don't need the consumer to iterate the collection more than once, so we're using lazy implementation
        private static IEnumerable<XAFileType> EnumFileTypesByProfile(IEnumerable<XAFileType> apps)
        {
            var names = new HashSet<string>();
            foreach (var ft in apps)
                if (!names.Contains(ft.FileTypeName))
                {
                    names.Add(ft.FileTypeName);
                    yield return ft;
                }
        }

        internal static void WriteFileTypes(ulong appUid, [CanBeNull] ulong[] fileTypeUids, string name, ErrorHandler handler)
        {
            // Null means nothing to write; an empty array still resets the app to no file types.
            if (fileTypeUids == null) return;

            var cut = appUid;
            // Content UIDs are swapped for their common application UID; if that lookup fails, cut
            // may not be an application and the method returns below.
            if ((ImaUtil.GetTypeFromUid(appUid) == ContentType || ImaUtil.GetTypeFromUid(appUid) == PublishedContentType))
                // silently continue in error, just can't include any file types
                ImaInterop.ComApp.GetCommonAppUidByAppId(appUid, true, out cut);

            // Only application-type UIDs carry file-type associations.
            if (ImaUtil.GetTypeFromUid(cut) != ApplicationType) return;

            IMAResult ret = ImaInterop.ComApp.ResetAppFta(cut, (uint)fileTypeUids.Length, false, fileTypeUids);
            handler.CheckImaError(ret, LocalizedStrings.ErrorWritingAppFileTypes(name), "WriteAppFileType", name);
        }

        // apps should give us all known applications from a profile
        // fileTypes should give us new values for fileTypes we already have
        // however, we may have file types, that do not belong to any apps, in the profile (maybe created via snap-in)
        // we will update, or create these, if passed in the fileTypes array
        internal static void UpdateProfileFileTypes(IEnumerable<XAFileType> apps, [CanBeNull] XAFileType[] fileTypes, ErrorHandler handler)
        {
            if (fileTypes == null || fileTypes.Length == 0) return;

            // iterate the entire list; update if we have it, filter otherwise
            var newFileTypes = new List<XAFileType>();
            foreach (XAFileType ft in fileTypes)
            {
                // Types without extensions are filled from a same-named app entry first; the
                // second check then decides whether it was found.
                if (ft.Extensions == null)
                    UpdateFileType(apps, ft);
                // Types still without extensions after the lookup match no app and are not sent.
                if (ft.Extensions != null)
                    newFileTypes.Add(ft);
            }

            // All remaining types go in one batch call, so one error is reported for the whole
            // set.
            if (newFileTypes.Count > 0)
            {
                var imaFiletypes = (from ft in newFileTypes select MiscConverter.ToImaFileTypeFull(ft)).ToArray();
                handler.CheckImaError(ImaInterop.ComApp.UpdateFileTypeFromAsc(imaFiletypes), LocalizedStrings.ErrorUpdatingFileTypes, "UpdateFileTypeFromAsc", imaFiletypes);
            }
        }

        // find any apps using this file type and update it with the same information
        private static void UpdateFileType(IEnumerable<XAFileType> apps, XAFileType ft)
        {
            foreach (XAFileType app in apps)
                if (app.FileTypeName == ft.FileTypeName)
                {
                    ft.Description = app.Description;
                    ft.Executables = app.Executables;
                    ft.Extensions = app.Extensions;
                    ft.MimeTypes = app.MimeTypes;
                }
        }
    }

    #endregion
}
