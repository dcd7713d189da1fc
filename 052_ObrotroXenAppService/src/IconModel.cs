/*
 * Gathers icon images as byte arrays from several sources (executables on a local or remote
 * server, a content location's file type, site favicon or URI scheme, a streaming profile,
 * embedded default resources, or caller-supplied bytes) and stores them as XAIcon items in the
 * inherited trace list. Each GetIconStreamBy method appends to that list and records failures in
 * the inherited Handler instead of throwing, apart from argument checks. Callers fill the model
 * first and then read GetIconStreamResults, which returns every gathered icon, or only the one at
 * Index, together with the handler's errors.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using Obrotro.IMA;
using Obrotro.IMA.Interop;
using Obrotro.XenApp.Commands;

namespace Obrotro.XenApp.Service
{
    internal class IconModel : TraceModel<XAIcon>
    {
        #region Declaratives

        /// <summary>
        /// Joined with a name part and ".ico" to form manifest resource names, e.g.
        /// "Icons.005_PublishedApp_Combo_Vista.ico".
        /// </summary>
        private const string m_resourcePrefix = "Icons";
        private const string m_pubAppName = "005_PublishedApp_Combo_Vista";
        private const string m_pubContentName = "005_PublishedContent_Combo_Vista";
        private const string m_pubDesktopName = "005_PublishedDesktop_Combo_Vista";
        private const string m_pubStreamingName = "000_Streaming_Combo_Vista";

        #endregion

        #region Constructors

        /// <summary>
        /// A null index makes the results return every icon gathered; a value selects a single icon
        /// by position.
        /// </summary>
        public IconModel(string msg, int? index)
            : base(msg)
        {
            this.Index = index;
        }

        #endregion

        #region Public Properties

        private int? Index { get; set; }

        /// <summary>
        /// Built afresh on each read, so it reflects whatever the GetIconStreamBy calls have added
        /// up to that point.
        /// </summary>
        public GetIconStreamResults GetIconStreamResults
        {
            get
            {
                return new GetIconStreamResults
                {
                    Icons = this.FilterItemsByIndex(),
                    ErrorItems = this.Handler.Errors
                };
            }
        }

        #endregion
        #region Private Methods

        /// <summary>
        /// With Index 2 this returns a one-element array holding the third icon added; with null it
        /// returns the whole list.
        /// </summary>
        private XAIcon[] FilterItemsByIndex()
        {
            if (this.Index != null)
            {
                return new[] { this.Items.ElementAt(this.Index.Value) };
            }

            return this.Items;
        }

        /// <summary>
        /// Raw bytes go through the ToXAIcon extension before being stored in the base list.
        /// </summary>
        private void Add(byte[] icon)
        {
            base.Add(icon.ToXAIcon());
        }

        private void AddRange(IEnumerable<byte[]> icons)
        {
            foreach (var icon in icons)
            {
                this.Add(icon);
            }
        }

        /// <summary>
        /// An iterator, so nothing runs, not even the null check, until the sequence is enumerated.
        /// Each candidate path is tried in turn, and icons from every readable candidate are
        /// yielded, not just the first. The errors at the end are recorded only once enumeration
        /// runs to completion.
        /// </summary>
        internal static IEnumerable<byte[]> GetIconStreamByFileName(
            string fileName, string serverName, ErrorHandler handler)
        {
            if (fileName == null)
            {
                throw new ArgumentNullException("fileName");
            }

            // Strips arguments from a command line, e.g. "\"C:\Program Files\app.exe\" /x" becomes
            // C:\Program Files\app.exe.
            string filePath = ExtractExecutable(fileName);
            bool success = false;
            bool successReadIcons = false;

            foreach (var file in MakeRemoteFileNames(filePath, serverName, handler))
            {
                IEnumerable<byte[]> icons;
                try
                {
                    icons = ImaInterop.IconConverter.ExtractIconsFromFile(file);
                    // Set as soon as extraction returns, even if it yields nothing, so an
                    // unreadable location can be told apart from a readable file that has no
                    // icons.
                    success = true;
                }
                catch (Exception)
                {
                    continue;
                }

                foreach (var icon in icons)
                {
                    successReadIcons = true;
                    yield return icon;
                }
            }

            if (!success)
            {
                handler.AddError(
                    LocalizedStrings.CannotReadLocation(fileName),
                    "CannotReadLocation",
                    IMAResult.Failure,
                    fileName);
            }
            else if (!successReadIcons)
            {
                handler.AddError(
                    LocalizedStrings.HasNoIcon(fileName),
                    "HasNoIcon",
                    IMAResult.Failure,
                    fileName);
            }
        }

        /// <summary>
        /// Tries three sources in order and stops at the first that yields icons: icons for the
        /// path's file extension, the site's favicon, then icons for the URI scheme. The Uri
        /// constructor throws on relative or malformed input.
        /// </summary>
        internal void GetIconStreamByContentLocation(string contentLocation, bool ignoreFavIcon)
        {
            if (contentLocation == null)
            {
                throw new ArgumentNullException("contentLocation");
            }

            var uri = new Uri(contentLocation, UriKind.Absolute);
            var extension = Path.GetExtension(contentLocation);
            IEnumerable<byte[]> icons;

            if (uri.Segments.Length > 1 && !string.IsNullOrEmpty(extension))
            {
                if (uri.IsFile || !IsWebPageExtension(extension))
                {
                    icons = GetIconsForExtension(extension);
                    if (icons != null && icons.Count() > 0)
                    {
                        this.AddRange(icons);
                        return;
                    }
                }
            }

            if (!ignoreFavIcon)
            {
                if (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps)
                {
                    var uriStub = new Uri(uri, "/favicon.ico");
                    icons = ReadIconsFromUri(uriStub, this.Handler);
                    if (icons != null && icons.Count() > 0)
                    {
                        this.AddRange(icons);
                        return;
                    }
                }
            }

            // Last resort: the scheme name, such as "ftp", is passed to the same file-type lookup.
            if (!uri.IsFile)
            {
                icons = GetIconsForExtension(uri.Scheme);
                if (icons != null && icons.Count() > 0)
                {
                    this.AddRange(icons);
                    return;
                }
            }

            // Reached only when all three attempts produced nothing.
            this.Handler.AddError(
                LocalizedStrings.HasNoIcon(contentLocation),
                "HasNoIcon",
                IMAResult.Failure,
                contentLocation);
        }

        /// <summary>
        /// Loads the profile and, for each app whose name matches case-insensitively (or every app
        /// when no name is given), adds either its default icon alone or all of its icons. Apps
        /// sharing a matching name each contribute.
        /// </summary>
        internal void GetIconStreamByProfileLocation(
            string profileLocation, string profileProgramName, bool profileDefault)
        {
            if (profileLocation == null)
            {
                throw new ArgumentNullException("profileLocation");
            }

            var itemPro = ImaInterop.RadeProfileServices.LoadProfile(profileLocation);

            foreach (var a in itemPro.Apps)
            {
                if (profileProgramName == null ||
                    profileProgramName.Equals(a.Name, StringComparison.OrdinalIgnoreCase))
                {
                    if (profileDefault)
                    {
                        this.Add(a.DefaultIcon);
                    }
                    else
                    {
                        this.AddRange(a.Icons);
                    }
                }
            }
        }

        internal void GetIconStreamByTypeDefault(ApplicationType typeDefault)
        {
            // A zero enum value is rejected as if the argument were absent.
            if (typeDefault == 0)
            {
                throw new ArgumentNullException("typeDefault");
            }

            // A missing embedded resource adds nothing and records no error.
            var icon = GetTypeDefaultIconStream(GetResourceNameByType(typeDefault));
            if (icon != null)
            {
                this.Add(icon);
            }
        }

        /// <summary>
        /// Name parts of the embedded icons returned by GetIconStreamByObrotroProvided; this
        /// array's order sets the order of the added items.
        /// </summary>
        private static readonly string[] m_obrotroProvided =
        {
            "000_Application_Combo_Vista",
            "005_PublishedApp_Combo_Vista",
            "005_PublishedDesktop_Combo_Vista",
            "005_PublishedContent_Combo_Vista",
            "000_Streaming_Combo_Vista",
            "015_WebIndex_All",
            "005_CTXNotepad_Combo_all",
            "015_Page_All",
            "015_User_combo_all"
        };

        internal void GetIconStreamByObrotroProvided()
        {
            string resourceName;
            byte[] data;

            // Resources that cannot be found are skipped silently, so fewer than nine icons may be
            // added.
            foreach (var resourceNamePart in m_obrotroProvided)
            {
                resourceName = string.Format(CultureInfo.InvariantCulture, "{0}.{1}.ico", m_resourcePrefix, resourceNamePart);
                data = GetTypeDefaultIconStream(resourceName);
                if (data != null)
                {
                    this.Add(data);
                }
            }
        }

        /// <summary>
        /// The bytes are added without further checks here beyond the null test.
        /// </summary>
        internal void GetIconStreamByInputObject(byte[] iconData)
        {
            if (iconData == null)
            {
                throw new ArgumentNullException("iconData");
            }

            this.Add(iconData);
        }

        #endregion
        #region Private Methods

        /// <summary>
        /// Compared case-insensitively, with the leading dot that Path.GetExtension returns.
        /// </summary>
        private static bool IsWebPageExtension(string extension)
        {
            return extension.Equals(".htm", StringComparison.OrdinalIgnoreCase) ||
                   extension.Equals(".html", StringComparison.OrdinalIgnoreCase) ||
                   extension.Equals(".cgi", StringComparison.OrdinalIgnoreCase) ||
                   extension.Equals(".asp", StringComparison.OrdinalIgnoreCase) ||
                   extension.Equals(".aspx", StringComparison.OrdinalIgnoreCase) ||
                   extension.Equals(".jsp", StringComparison.OrdinalIgnoreCase);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Maps unsupported-type and I/O failures to null, which callers treat like an empty
        /// result; other exceptions propagate.
        /// </summary>
        private static IEnumerable<byte[]> GetIconsForExtension(string extension)
        {
            try
            {
                return ImaInterop.IconConverter.ExtractIconsFromFileType(extension);
            }
            catch (NotSupportedException)
            {
                return null;
            }
            catch (IOException)
            {
                return null;
            }
        }

        /// <summary>
        /// Only web failures are reported to the handler; unsupported and I/O failures return null
        /// silently.
        /// </summary>
        private static IList<byte[]> ReadIconsFromUri(Uri uri, ErrorHandler handler)
        {
            try
            {
                return ImaInterop.IconConverter.ExtractIconsFromUri(uri);
            }
            catch (WebException)
            {
                handler.AddError(
                    LocalizedStrings.CouldNotAccessFile(uri.AbsolutePath),
                    "CouldNotAccessFile",
                    IMAResult.Failure,
                    uri);

                return null;
            }
            catch (NotSupportedException)
            {
                return null;
            }
            catch (IOException)
            {
                return null;
            }
        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// All four streaming types share one icon, while ServerInstalled and any unlisted type
        /// fall back to the published-app icon. For example, ServerDesktop gives
        /// "Icons.005_PublishedDesktop_Combo_Vista.ico".
        /// </summary>
        internal static string GetResourceNameByType(ApplicationType appType)
        {
            string resourceNamePart;
            switch (appType)
            {
                case ApplicationType.Content:
                    resourceNamePart = m_pubContentName;
                    break;
                case ApplicationType.ServerDesktop:
                    resourceNamePart = m_pubDesktopName;
                    break;
                case ApplicationType.ServerInstalled:
                    resourceNamePart = m_pubAppName;
                    break;
                case ApplicationType.StreamedToClient:
                case ApplicationType.StreamedToClientOrInstalled:
                case ApplicationType.StreamedToServer:
                case ApplicationType.StreamedToClientOrStreamedToServer:
                    resourceNamePart = m_pubStreamingName;
                    break;
                default:
                    resourceNamePart = m_pubAppName;
                    break;
            }

            return string.Format(CultureInfo.InvariantCulture, "{0}.{1}.ico", m_resourcePrefix, resourceNamePart);
        }

        /// <summary>
        /// The name is resolved relative to CommandsService's namespace; returns null when no such
        /// resource exists.
        /// </summary>
        internal static byte[] GetTypeDefaultIconStream(string resourceName)
        {
            var iconStream =
                Assembly.GetExecutingAssembly().GetManifestResourceStream(typeof(CommandsService), resourceName);

            if (iconStream == null)
            {
                return null;
            }
            
            var data = new byte[iconStream.Length];
            iconStream.Read(data, 0, data.Length);

            return data;
        }

        internal static byte[] GetTypeDefaultIconStream(ApplicationType appType)
        {
            var resourceName = GetResourceNameByType(appType);
            return GetTypeDefaultIconStream(resourceName);
        }

        /// <summary>
        /// Yields candidate paths in order of preference for the caller to try. A UNC path is used
        /// as is. A local server uses a rooted path directly, or else tries the System folder and
        /// then its parent. A remote rooted path is mapped through the server's shares. A remote
        /// relative name tries ADMIN$\system32 and then ADMIN$.
        /// </summary>
        private static IEnumerable<string> MakeRemoteFileNames(
            string fileName, string serverName, ErrorHandler handler)
        {
            // A bare name gets ".exe", e.g. "notepad" becomes "notepad.exe".
            if (Path.GetExtension(fileName) == string.Empty)
            {
                fileName += ".exe";
            }

            Uri uri;
            // A path such as \\srv\share\a.exe parses as an absolute file URI with IsUnc set.
            if (Uri.TryCreate(fileName, UriKind.Absolute, out uri) && uri.IsUnc)
            {
                yield return fileName;
                yield break;
            }

            if (IsServerLocal(serverName))
            {
                if (Path.IsPathRooted(fileName))
                {
                    yield return fileName;
                    yield break;
                }

                var system32Dir = Environment.GetFolderPath(Environment.SpecialFolder.System);
                var systemRootDir = Path.GetDirectoryName(system32Dir);

                yield return Path.Combine(system32Dir, fileName);
                yield return Path.Combine(systemRootDir, fileName);
                yield break;
            }

            if (Path.IsPathRooted(fileName))
            {
                IDictionary<string, string> shareDict = null;
                try
                {
                    // If share lookup fails no candidates are produced, so the caller reports
                    // CannotReadLocation.
                    shareDict = ImaInterop.IconConverter.GetServerShares(serverName);
                }
                catch (Exception)
                {
                    yield break;
                }

                foreach (var kvp in shareDict)
                {
                    // Each share whose key prefixes the path yields a candidate built from the
                    // share's value and the remainder of the path.
                    if (fileName.StartsWith(kvp.Key, StringComparison.OrdinalIgnoreCase))
                    {
                        yield return Path.Combine(kvp.Value, fileName.Substring(kvp.Key.Length));
                    }
                }

                yield break;
            }

            yield return string.Format(
                CultureInfo.InvariantCulture,
                @"\\{0}\ADMIN$\system32\{1}",
                serverName,
                fileName);

            yield return string.Format(
                CultureInfo.InvariantCulture,
                @"\\{0}\ADMIN$\{1}",
                serverName,
                fileName);
        }

        /// <summary>
        /// Null or empty, "localhost", or this machine's name count as local; other aliases such as
        /// an IP address or a fully qualified name do not.
        /// </summary>
        private static bool IsServerLocal(string serverName)
        {
            if (string.IsNullOrEmpty(serverName))
            {
                return true;
            }

            if (serverName.Equals("localhost", StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            if (serverName.Equals(Environment.MachineName, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// For quoted input, returns the text inside the first pair of quotes; an empty or unclosed
        /// pair falls through to the whole input. Unquoted input is cut at each whitespace position
        /// in turn, and the first prefix with an exe extension wins, e.g. "C:\My Tools\run.exe -v"
        /// rejects "C:\My" and returns "C:\My Tools\run.exe". With no match, the whole command line
        /// is returned.
        /// </summary>
        private static string ExtractExecutable(string commandLine)
        {
            if (commandLine.StartsWith("\"", StringComparison.OrdinalIgnoreCase))
            {
                var index = commandLine.IndexOf("\"", 1, StringComparison.OrdinalIgnoreCase);
                if (index > 1 && index < commandLine.Length)
                {
                    return commandLine.Substring(1, index - 1);
                }
            }
            else
            {
                for (int i = 0; i < commandLine.Length; i++)
                {
                    if (char.IsWhiteSpace(commandLine, i))
                    {
                        string candidate = commandLine.Substring(0, i);
                        if (candidate.HasExeExtension())
                        {
                            return candidate;
                        }
                    }
                }
            }

            return commandLine;
        }

        #endregion

        /// <summary>
        /// AddRange enumerates the iterator fully, so its end-of-sequence errors land in this
        /// model's Handler.
        /// </summary>
        internal void GetIconStreamByFileName(string fileName, string server)
        {
            this.AddRange(GetIconStreamByFileName(fileName, server, this.Handler));
        }
    }
}
