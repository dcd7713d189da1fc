using System;
using System.Collections.Generic;
using System.Linq;
using Obrotro.IMA;
using Obrotro.IMA.Interop;
using Obrotro.XenApp.Commands;

namespace Obrotro.XenApp.Service
{
    /// <summary>
    /// AppFileTypeModel
    /// </summary>
    /// <exclude/>
    internal class AppFileTypeModel : TraceModelBase
    {
        /// <summary>
        /// Maps folder ids to folder paths. One instance is kept per model, so every application
        /// handled by one call to SetAppFileTypes shares these lookups.
        /// </summary>
        Dictionary<ulong, string> folderCache = new Dictionary<ulong, string>();

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="msg">Trace message</param>
        /// <param name="isAddCmdlet">Is add file type or remove file type</param>
        public AppFileTypeModel(string msg, bool isAddCmdlet) : base(msg, isAddCmdlet) { }

        /// <summary>
        /// Validate application file type
        /// </summary>
        /// <param name="input">Input</param>
        /// <param name="handler">Error handler</param>
        /// <returns></returns>
        internal static bool ValidateFileTypes(AppTaskParams input, ErrorHandler handler)
        {
            if (input.FileTypes == null || input.FileTypes.Length == 0)
            {
                return true;
            }

            var validList = new List<XAFileType>();
            ulong outuid;
            foreach (XAFileType fileType in input.FileTypes)
            {
                // A value that is already an id goes into FileTypeId and its name is cleared, so
                // UpdateFileTypes matches it by id alone.
                if (CommandsService.IsId(fileType.FileTypeName))
                {
                    fileType.FileTypeId = fileType.FileTypeName;
                    fileType.FileTypeName = null;
                    validList.Add(fileType); 
                    continue;
                }

                // Names are upper-cased before the lookup. An unknown name is reported through the
                // handler and left out, and the loop goes on with the other entries.
                if (handler.CheckImaError(ImaInterop.ComApp.GetFileTypeUidByName(fileType.FileTypeName.ToUpperInvariant(), false, out outuid),
                                            LocalizedStrings.CannotFindFileTypeName(fileType.FileTypeName), "GetFileTypeUidByName",
                                            fileType))
                {
                    // Keeps a FileTypeId the caller already gave and only fills it in from the
                    // looked-up uid when it is empty.
                    if (String.IsNullOrEmpty(fileType.FileTypeId))
                    {
                        fileType.FileTypeId = ImaUtil.ToUidString(outuid);
                    }
                    validList.Add(fileType);
                }
            }

            // Fails only when every requested type was rejected. A null or empty request returns
            // true above and is passed on unchanged.
            if (validList.Count == 0)
            {
                // no valid file type. do not continue.
                return false;
            }
            // From here on input.FileTypes holds only the accepted entries, with their ids
            // resolved.
            input.FileTypes = validList.ToArray();
            return true;
        }

        /// <summary>
        /// Set or remove application file types
        /// </summary>
        /// <param name="input">Input</param>
        internal void SetAppFileTypes(AppTaskParams input)
        {
            if (!ValidateFileTypes(input, Handler) || input.FileTypes == null)
            {
                return;
            }

            // UpdateFileTypes overwrites input.FileTypes with the merged list for one application.
            // The requested set is saved here and restored before each merge, so one application's
            // types never carry over to the next.
            XAFileType[] requestedFileTypes = input.FileTypes;
            foreach (string appName in input.Apps)
            {
                ImaCommonAppDetailsV1 commonApp = AppConverter.GetCommonApp(appName, Handler);
                if (commonApp == null) continue;
                XAApplication xaApp = AppModel.GetXAApplication(commonApp.App, folderCache, Handler);
                // Applications whose type does not support file types are recorded as errors and
                // skipped, and the rest are still processed.
                if (!ValidateAppType(xaApp.BrowserName, xaApp.ApplicationType.Value)) continue;

                // Only the executable and its arguments are copied into the template, along with
                // the merged FileTypes, for this application's save.
                XAApplication template = new XAApplication()
                {
                    CommandLineExecutable = xaApp.CommandLineExecutable,
                    ProfileProgramArguments = xaApp.ProfileProgramArguments
                };

                XAFileType[] oldFileTypes = AppReportModel.ReadFileTypes(xaApp.BrowserName, xaApp.ApplicationType.Value, Handler);
                input.FileTypes = requestedFileTypes;
                UpdateFileTypes(input, oldFileTypes);

                AppTaskParams curInput = new AppTaskParams()
                {
                    Apps = new string[] { appName },
                    AppTemplate = template,
                    FileTypes = input.FileTypes,
                    Force = input.Force
                };
                AppModel.SetAppsInternal(curInput, false, this);
            }
        }

        /// <summary>
        /// Update file types according to set or remove cmdlet. The old file types are kept; for add, input file types
        /// that do not exist yet are appended, for remove, existing ones matching the input are dropped.
        /// </summary>
        /// <param name="input">New input of file types to be saved</param>
        /// <param name="fileTypes">Old file types</param>
        private void UpdateFileTypes(AppTaskParams input, XAFileType[] fileTypes)
        {
            // The old list is copied, so the array read for the application stays unchanged.
            var list = new List<XAFileType>(fileTypes);
            foreach (XAFileType inputFt in input.FileTypes)
            {
                // file type name or file type id are all unique.
                XAFileType exist = list.Where(ft => ft.FileTypeName == inputFt.FileTypeName || ft.FileTypeId == inputFt.FileTypeId).FirstOrDefault();
                // With add, a type already present is not added again. With remove, a type that is
                // not present is ignored without an error.
                if (IsAddCmdlet && exist == null)
                {
                    list.Add(inputFt);
                }
                else if (!IsAddCmdlet && exist != null)
                {
                    list.Remove(exist);
                }
            }
            input.FileTypes = list.ToArray();
        }

        /// <summary>
        /// Used for set, only ServerApp, SessionApp and AnonymousSessionApp are support. 
        /// For Conetnt and ServerDesktop, it will return false
        /// </summary>
        /// <param name="name">Application</param>
        /// <param name="appType">Applicatio type</param>
        /// <returns></returns>
        private bool ValidateAppType(string name, ApplicationType appType)
        {
            switch (appType)
            {
                case ApplicationType.ServerInstalled:
                case ApplicationType.StreamedToServer:
                case ApplicationType.StreamedToClient:
                case ApplicationType.StreamedToClientOrInstalled:
                case ApplicationType.StreamedToClientOrStreamedToServer:
                    return true;
                case ApplicationType.Content:
                case ApplicationType.ServerDesktop:
                // Content, server desktop and any unlisted type all fall through to the same
                // error.
                default:
                    Handler.AddError(LocalizedStrings.InvalidOperationForAppType, "SetAppFileType", IMAResult.Failure, name);
                    return false;
            }
        }
    }
}
