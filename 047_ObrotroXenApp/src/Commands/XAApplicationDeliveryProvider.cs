/*
 * Exposes a XenApp farm as a PowerShell drive whose root holds eight fixed folders, each listing
 * one kind of farm object. Below the root, navigation calls parse the path into a PathInfo, which
 * takes the first segment as the object kind and the last segment as the item name. They then
 * dispatch to the matching Get*Cmdlet enumerator and pass the provider itself along. Only
 * Applications and Servers can hold nested folders. A shared showErrors flag silences service
 * errors while existence and container probes run, and each probe sets it back to true when it
 * finishes.
 */
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Management.Automation;
using System.Management.Automation.Provider;
using System.Resources;
using Obrotro.Commands.HelpGenerator.Attributes;
using Obrotro.XenApp.Core;
using Obrotro.XenApp.Service;

namespace Obrotro.XenApp.Commands
{
    [CmdletProvider("XenApp", ProviderCapabilities.None)]
    [RelatedLink("about_provider")]
    public class XAApplicationDeliveryProvider : NavigationCmdletProvider, IErrorHandler, IProviderHelp
    {
        /// <summary>
        /// The separator character alone. It is the only root NewDrive accepts, and PathInfo strips
        /// this many leading characters from each path.
        /// </summary>
        static string rootPath = System.IO.Path.DirectorySeparatorChar.ToString();
        /// <summary>
        /// The eight top-level folder names. They are listed at the drive root and returned as
        /// ProviderItemTypes.
        /// </summary>
        static string[] rootFolders = new string[] { "Applications", "Servers", "Administrators", "LoadEvaluators", "Policies", "Printers", "PrinterDrivers", "Zones" };
        /// <summary>
        /// Instance state shared by every member. While it is false, CheckImaError reports success
        /// and writes nothing. Any code that clears it must set it to true again afterwards, or
        /// later errors will be hidden.
        /// </summary>
        bool showErrors = true;

        /// <summary>
        /// Returns true when the list is null or reporting is off. Otherwise it writes one error
        /// record for each entry flagged IsError, with its Result appended in hex (255 becomes
        /// "(0x000000FF)"), and returns false if any entry was flagged.
        /// </summary>
        public bool CheckImaError(ErrorItem[] errors)
        {
            if (errors == null || !showErrors)
                return true;

            bool allSuccess = true;
            foreach (var error in errors)
            {
                if (error.IsError)
                {
                    WriteError(new ObrotroErrorRecord(error.Result,
                        string.Format(System.Globalization.CultureInfo.CurrentUICulture, "{0} (0x{1:X8})", error.Message, error.Result),
                        error.ErrorId, error.Target, (ErrorCategory)error.ErrorCategory));
                    allSuccess = false;
                }
            }
            return allSuccess;
        }

        public void WriteObject(object obj, string path, bool isContainer)
        {
            this.WriteItemObject(obj, path, isContainer);
        }

        protected override Collection<PSDriveInfo> InitializeDefaultDrives()
        {
            // Registers a single default drive named XenApp, rooted at the separator.
            var drive = new PSDriveInfo("XenApp", this.ProviderInfo, rootPath, "XenApp Local", null) { };
            return new Collection<PSDriveInfo> { drive };
        }

        protected override PSDriveInfo NewDrive(PSDriveInfo drive)
        {
            if (drive.Root != rootPath)
                throw new System.ArgumentException(LocalizedStrings.InvalidRoot);
            return drive;
        }

        protected override void GetItem(string path)
        {
            // Writes only the first match for the path's last segment, even when several items
            // share that name.
            WriteObject(GetItems(path, false).FirstOrDefault(), path, false);
        }

        protected override bool ItemExists(string path)
        {
            var itemInfo = new PathInfo(path);
            // A path with no segments, such as the bare separator, is the drive root, so it always
            // exists.
            if (itemInfo.Type == null)
                return true;
            if (itemInfo.isRoot)
                return rootFolders.Where(f => f.Equals(itemInfo.Type, System.StringComparison.OrdinalIgnoreCase)).Count() > 0;
            else
            {
                showErrors = false;
                // Below the top level, a path exists if its last segment names an item, or if it
                // is a folder under Applications or Servers. The item lookup comes first, since
                // IsItemContainer turns reporting back on.
                var exists = GetItems(path, false).Length > 0 || IsItemContainer(path);
                showErrors = true;
                return exists;
            }
        }

        protected override bool IsValidPath(string path)
        {
            if (string.IsNullOrEmpty(path))
                return false;
            var itemInfo = new PathInfo(path);
            // Array Contains uses default string equality, so this match is case-sensitive, unlike
            // the checks in ItemExists and IsItemContainer.
            return rootFolders.Contains(itemInfo.Type);
        }

        protected override void GetChildItems(string path, bool recurse)
        {
            // At the root, the fixed folder names are written as containers and no service call is
            // made.
            if (path == rootPath)
            {
                this.WriteObject(path, true, rootFolders);
                return;
            }

            var isContainer = this.IsItemContainer(path);

            if (isContainer)
            {
                // Subfolders are listed with error reporting silenced, and then the items
                // themselves are written as leaves.
                showErrors = false;
                WriteObject(path, true, GetSubfolders(path));
                showErrors = true;
            }
            this.WriteObject(path, false, GetItems(path, isContainer));
        }

        protected override void GetChildNames(string path, ReturnContainers returnContainers)
        {
            if (path == rootPath)
            {
                this.WriteObject(path, true, rootFolders);
                return;
            }

            // Mirrors GetChildItems but writes ToString names instead of the objects themselves.
            var isContainer = this.IsItemContainer(path);

            if (isContainer)
            {
                showErrors = false;
                WriteObject(path, true, GetSubfolders(path));
                showErrors = true;
            }
            this.WriteObject(path, false, GetNames(path, isContainer));
        }

        protected override bool HasChildItems(string path)
        {
            // The root always has children, since the fixed folders exist without any service
            // call.
            if (path == rootPath)
            {
                return true;
            }

            var isContainer = this.IsItemContainer(path);

            if (isContainer)
            {
                showErrors = false;
                var folders = GetSubfolders(path);
                showErrors = true;
                // Subfolders are checked first, so a folder that holds only subfolders counts as
                // having children without enumerating any items.
                if (folders.Length > 0)
                    return true;
            }

            var items = GetNames(path, isContainer);
            return items.Length > 0;
        }

        /// <summary>
        /// The root and the eight top-level folders are containers. Below them, only paths under
        /// Applications or Servers can be containers, and only when the folder enumeration returns
        /// at least one entry for the path. Any other path is treated as a leaf.
        /// </summary>
        protected override bool IsItemContainer(string path)
        {
            var itemInfo = new PathInfo(path);
            if (itemInfo.Type == null)
                return true;
            if (itemInfo.isRoot)
                return rootFolders.Where(f => f.Equals(itemInfo.Type, System.StringComparison.OrdinalIgnoreCase)).Count() > 0;
            else if (itemInfo.Type == "Applications" || itemInfo.Type == "Servers")
            {
                showErrors = false;
                var exists = GetFolderCmdlet.EnumFoldersInternal(this, path, false).Count() > 0;
                showErrors = true;
                return exists;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Each object is written at the child path built from its ToString text, so that text
        /// serves as the child's name.
        /// </summary>
        private void WriteObject(string path, bool isContainer, params object[] objs)
        {
            foreach (var obj in objs)
            {
                WriteObject(obj, MakePath(path, obj.ToString()), isContainer);
            }
        }

        /// <summary>
        /// For LoadEvaluators, Administrators, Policies, Printers and PrinterDrivers, a null name
        /// asks for all items. Zones are fetched in full and then filtered here by ZoneName,
        /// ignoring case. An unknown kind yields an empty array.
        /// </summary>
        private object[] GetItems(string path, bool isContainer)
        {
            var itemInfo = new PathInfo(path);
            // For a folder, list what it holds. For a leaf, look it up by its last segment.
            if (itemInfo.Type == "Applications")
                if (isContainer)
                    return GetAppCmdlet.EnumAppsInternal(this, itemInfo.Path, null).ToArray();
                else
                    return GetAppCmdlet.EnumAppsInternal(this, null, itemInfo.Item).ToArray();
            else if (itemInfo.Type == "Servers")
                if (isContainer)
                    return GetServerCmdlet.EnumServersInternal(this, itemInfo.Path, null).ToArray();
                else
                    return GetServerCmdlet.EnumServersInternal(this, null, itemInfo.Item).ToArray();
            else if (itemInfo.Type == "LoadEvaluators")
                return GetLoadEvaluatorCmdlet.EnumLoadEvaluatorsInternal(this, isContainer ? null : itemInfo.Item).ToArray();
            else if (itemInfo.Type == "Administrators")
                return GetAdministratorCmdlet.EnumAdministratorsInternal(this, isContainer ? null : itemInfo.Item).ToArray();
            else if (itemInfo.Type == "Policies")
                return GetPolicyCmdlet.EnumPoliciesInternal(this, isContainer ? null : itemInfo.Item).ToArray();
            else if (itemInfo.Type == "Printers")
                return GetPrinterCmdlet.EnumPrintersInternal(this, isContainer ? null : itemInfo.Item).ToArray();
            else if (itemInfo.Type == "PrinterDrivers")
                return GetPrinterDriverCmdlet.EnumDriversInternal(this, isContainer ? null : itemInfo.Item).ToArray();
            else if (itemInfo.Type == "Zones")
                return GetZoneCmdlet.EnumZonesInternal(this).Where(z => isContainer || string.Equals(z.ZoneName, itemInfo.Item, System.StringComparison.OrdinalIgnoreCase)).ToArray();
            else
                return new object[] { };
        }

        private string[] GetNames(string path, bool isContainer)
        {
            var items = GetItems(path, isContainer);
            // Names come from each object's ToString, the same text the private WriteObject uses
            // as the child's path segment.
            return items.Select(o => o.ToString()).ToArray();
        }

        private string[] GetSubfolders(string path)
        {
            var itemInfo = new PathInfo(path);
            // Passes the path without its leading separator, as built by PathInfo.
            return GetFolderCmdlet.EnumFoldersInternal(this, itemInfo.Path, true).ToArray();
        }

        /// <summary>
        /// Splits a drive path into parts. For example, "\Applications\Folder\App1" gives Type
        /// "Applications", Item "App1", Path "Applications\Folder\App1" and isRoot false. The path
        /// "\Servers" gives Type and Item both "Servers", with isRoot true.
        /// </summary>
        private class PathInfo
        {
            public string Type { get; private set; }
            public string Path { get; private set; }
            public string Item { get; private set; }
            public bool isRoot { get; private set; }
            public PathInfo(string path)
            {
                Path = path.Substring(rootPath.Length);
                // Empty entries are dropped, so doubled or trailing separators add no segments. A
                // bare separator gives no segments, which leaves Type and Item null.
                var items = path.Split(new char[] { System.IO.Path.DirectorySeparatorChar }, System.StringSplitOptions.RemoveEmptyEntries);
                Type = items.FirstOrDefault();
                Item = items.LastOrDefault();
                isRoot = items.Length == 1;
            }
        }

        public global::Obrotro.Commands.HelpGenerator.Attributes.DynamicPropertiesByCmdlet GetDynamicPropertyFromCmdlet(string provCmdlet, string noun)
        {
            // No dynamic properties are offered for any cmdlet.
            return null;
        }

        public System.Collections.Generic.IEnumerable<string> ProviderItemTypes
        {
            get
            {
                return rootFolders;
            }
        }
        /// <summary>
        /// These explicit implementations forward to the provider base class, so code that holds
        /// the provider as an IErrorHandler writes to the provider's own output streams.
        /// </summary>
        void IErrorHandler.WriteVerbose(string text)
        {
            base.WriteVerbose(text);
        }
        void IErrorHandler.WriteDebug(string text)
        {
            base.WriteDebug(text);
        }
        void IErrorHandler.WriteError(ErrorRecord errorRecord)
        {
            base.WriteError(errorRecord);
        }
        void IErrorHandler.WriteWarning(string text)
        {
            base.WriteWarning(text);
        }
        void IErrorHandler.ThrowTerminatingError(ErrorRecord errorRecord)
        {
            base.ThrowTerminatingError(errorRecord);
        }
    }
}
