using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Diagnostics.CodeAnalysis;
using System.Management.Automation;
using Obrotro.Common.Commands.Data;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Reflection;
using System.Net;

namespace Obrotro.Common.Commands
{
    class IconModel: BaseModel<CtxIcon>
    {
        const string m_resourcePrefix = "Icons";
        const string m_pubAppName = "005_PublishedApp_Combo_Vista";
        const string m_pubContentName = "005_PublishedContent_Combo_Vista";
        const string m_pubDesktopName = "005_PublishedDesktop_Combo_Vista";
        const string m_pubStreamingName = "000_Streaming_Combo_Vista";

        static readonly string[] m_obrotroProvided =
        {
            "000_Application_combo_vista",
            "005_PublishedApp_Combo_Vista",
            "005_PublishedDesktop_Combo_Vista",
            "005_PublishedContent_Combo_Vista",
            "000_Streaming_Combo_Vista",
            "015_WebIndex_All",
            "005_CTXNotepad_Combo_all",
            "015_Page_All",
            "015_User_combo_all"
        };

        internal static IIconConverter IconItf = new IconConverter();
        internal static IRadeProfileServices StreamItf = new RadeProfileServices();

        int? Index;

        public IconModel(int? index)
        {
            Index = index;
        }

        public CtxIcon[] Icons
        {
            get
            {
                return FilterItemsByIndex();
            }
        }

        /// <summary>
        /// Apply index filter on icons
        /// </summary>
        /// <returns></returns>
        CtxIcon[] FilterItemsByIndex()
        {
            // Apply index filter on icons
            if (Index.HasValue)
            {
                // ElementAt throws when the index is outside the collected icons.
                return new CtxIcon[] { Items.ElementAt(Index.Value) };
            }

            return Items;
        }

        /// <summary>
        /// Add the icon to icon models
        /// Need to call convert method
        /// </summary>
        /// <param name="icon"></param>
        void Add(byte[] icon)
        {
            base.Add(ToIconStream(icon));
        }

        /// <summary>
        /// Add range of icons
        /// </summary>
        /// <param name="icons"></param>
        void AddRange(IEnumerable<byte[]> icons)
        {
            foreach (byte[] icon in icons)
            {
                Add(icon);
            }
        }

        /// <summary>
        /// Convert icon stream to CtxIcon type by adding its file formats
        /// </summary>
        /// <param name="ico"></param>
        /// <returns></returns>
        internal static CtxIcon ToIconStream(byte[] ico)
        {
            // Each icon is stored with the formats the converter finds in it, read once when it is
            // added.
            return new CtxIcon(ico)
            {
                IconFormats = IconItf.GetFormats(ico).ToArray()
            };
        }

        /// <summary>
        /// Extract all icons in single file
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="serverName"></param>
        /// <returns></returns>
        internal IEnumerable<byte[]> GetIconStreamByFileName(string fileName, string serverName)
        {
            if (fileName == null)
                throw new ArgumentNullException("fileName");

            // Only the executable part of a command line is used, so arguments after a quoted path
            // or after a name ending in .exe, .com, .bat or .cmd are dropped before any file
            // lookup.
            string exeName = ExtractExecutable(fileName);

            bool readable = false;
            bool hasicon = false;

            // Extract the file icon
            foreach (string fname in MakeRemoteFileNames(exeName, serverName))
            {
                IEnumerable<byte[]> icons = null;
                try
                {
                    icons = IconItf.ExtractIconsFromFile(fname);
                    readable = true;
                }
                catch (Exception)
                {
                    // Try next one
                    continue;
                }

                foreach (byte[] icon in icons)
                {
                    hasicon = true;
                    yield return icon;
                }

                // The first candidate that opens is the only one used; a readable file with no
                // icons still stops the search and reports HasNoIcon rather than trying the next
                // path.
                break;
            }

            // Generate discoverd errors
            if (!readable)
            {
                AddError(LocalizedStrings.CannotReadLocation(fileName), "CannotReadLocation", fileName);
            }
            else if (!hasicon)
            {
                AddError(LocalizedStrings.HasNoIcon(fileName), "HasNoIcon", fileName);
            }
        }

        /// <summary>
        /// Extract one icon group from content location
        /// </summary>
        /// <param name="contentLocation"></param>
        /// <param name="ignoreFavIcon"></param>
        /// <returns></returns>
        internal void GetIconStreamsByContentLocation(string contentLocation, bool ignoreFavIcon)
        {
            if (contentLocation == null)
                throw new ArgumentNullException("contentLocation");

            IEnumerable<byte[]> icons;
            Uri contentUri = new Uri(contentLocation, UriKind.Absolute);


            string extension = Path.GetExtension(contentLocation);

            // A path with only the root segment, or no extension, skips the file-type lookup and
            // goes straight to the favicon and scheme attempts.
            if (contentUri.Segments.Length > 1 && !string.IsNullOrEmpty(extension))
            {
                // we might know if contentLocation is non-web pages
                if (contentUri.IsFile || IsWebPageExtension(extension) == false)
                {
                    // extract file icon
                    icons = GetIconsForExtension(extension);
                    // Count() enumerates the sequence once here and AddRange enumerates it again.
                    if (icons != null && icons.Count() > 0)
                    {
                        AddRange(icons);
                        return;
                    }
                }
            }

            // try to locate favicon.ico from web site
            if (ignoreFavIcon == false)
            {
                if (contentUri.Scheme == Uri.UriSchemeHttp || contentUri.Scheme == Uri.UriSchemeHttps)
                {
                    Uri faviconUri = new Uri(contentUri, "/favicon.ico");
                    icons = ReadIconsFromUri(faviconUri);
                    if (icons != null && icons.Count() > 0)
                    {
                        AddRange(icons);
                        return;
                    }
                }
            }

            // extract associated app icon
            if (contentUri.IsFile == false)
            {
                // get from custom extensions
                icons = GetIconsForExtension(contentUri.Scheme);

                if (icons != null && icons.Count() > 0)
                {
                    AddRange(icons);
                    return;
                }
            }

            // no icon found
            AddError(LocalizedStrings.HasNoIcon(contentLocation), "HasNoIcon", contentLocation);
        }

        /// <summary>
        /// Extract one ore more icons from Profile file
        /// </summary>
        /// <param name="profileLocation"></param>
        /// <param name="profileProgramName"></param>
        /// <param name="profileDefault"></param>
        /// <returns></returns>
        internal void GetIconStreamsByProfileLocation(string profileLocation, string profileProgramName, bool profileDefault)
        {
            if (profileLocation == null)
                throw new ArgumentNullException("profileLocation");


            // Extract all profile information
            RadeProfile profile = StreamItf.LoadProfile(profileLocation);

            // Determine the item to pick up as icon
            foreach (RadeProfileApp app in profile.Apps)
            {
                // A null program name selects every app in the profile; several matches add icons
                // from each.
                if (profileProgramName == null ||
                    profileProgramName.Equals(app.Name, StringComparison.OrdinalIgnoreCase))
                {
                    if (profileDefault)
                    {
                        // Pick up the default
                        Add(app.DefaultIcon);
                    }
                    else
                    {
                        // Pick up all 
                        AddRange(app.Icons);
                    }
                }
            }
        }

        /// <summary>
        /// Load icon three default icon based on three type
        /// Published Application, On-Demand, Offline Content
        /// </summary>
        /// <returns></returns>
        internal void GetIconStreamsByTypeDefault(ApplicationIconType typeDefault)
        {
            // All names no single resource, so it is rejected instead of falling into the default
            // case.
            if (typeDefault == ApplicationIconType.All)
                throw new ArgumentOutOfRangeException("typeDefault");

            // build reosurce name
            string resourceName = GetResourceNameByType(typeDefault);

            byte[] icon = GetTypeDefaultIconStream(resourceName);

            if (icon != null)
            {
                Add(icon);
            }
        }

        /// <summary>
        /// Extract icons from a icon stream
        /// </summary>
        /// <param name="iconData"></param>
        /// <returns></returns>
        internal void GetIconStreamsByInputObject(byte[] iconData)
        {
            if (iconData == null)
                throw new ArgumentNullException("iconData");

            Add(iconData);
        }

        /// <summary>
        /// get Obrotro Provide Icons, they are all icon files in specified managed resource
        /// </summary>
        /// <returns></returns>
        internal void GetIconStreamsByObrotroProvided()
        {
            foreach (string s in m_obrotroProvided)
            {
                // Builds names such as "Icons.015_Page_All.ico", matching the form used by
                // GetResourceNameByType.
                string resourceName = String.Format(CultureInfo.InvariantCulture,  "{0}.{1}.ico", m_resourcePrefix, s);
                byte[] icon = GetTypeDefaultIconStream(resourceName);

                if (icon != null)
                {
                    Add(icon);
                }
            }
        }

        static bool IsWebPageExtension(string extension)
        {
            return extension.Equals(".htm", StringComparison.OrdinalIgnoreCase) ||
                extension.Equals(".html", StringComparison.OrdinalIgnoreCase) ||
                extension.Equals(".cgi", StringComparison.OrdinalIgnoreCase) ||
                extension.Equals(".asp", StringComparison.OrdinalIgnoreCase) ||
                extension.Equals(".aspx", StringComparison.OrdinalIgnoreCase) ||
                extension.Equals(".jsp", StringComparison.OrdinalIgnoreCase);
        }

        static IEnumerable<byte[]> GetIconsForExtension(string extension)
        {
            try
            {
                return IconItf.ExtractIconsFromFileType(extension);
            }
            catch (NotSupportedException)
            {
                // no associated icon found
            }
            catch (IOException)
            {
                // cannot read file icon, such as file not found
            }

            return null;
        }

        IList<byte[]> ReadIconsFromUri(Uri uri)
        {
            // try to locate favicon.ico from web site
            try
            {
                // Extract the icon for the specified temporary file only.
                return IconItf.ExtractIconsFromUri(uri);
            }
            catch (WebException)
            {
                AddError(LocalizedStrings.CouldNotAccessFile(uri.AbsolutePath), "CouldNotAccessFile", uri);
            }
            catch (NotSupportedException)
            {
                // no associated icon found
            }
            catch (IOException)
            {
                // cannot read file icon, such as file not found
            }

            return null;
        }

        /// <summary>
        /// Get icon resource name by type
        /// </summary>
        /// <param name="appType"></param>
        /// <returns></returns>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        internal static string GetResourceNameByType(ApplicationIconType appType)
        {
            string resourceName;
            switch (appType)
            {
                case ApplicationIconType.Content:
                    resourceName = m_pubContentName;
                    break;

                case ApplicationIconType.PublishedDesktop:
                    resourceName = m_pubDesktopName;
                    break;

                case ApplicationIconType.PublishedApplication:
                    resourceName = m_pubAppName;
                    break;

                case ApplicationIconType.Server:
                case ApplicationIconType.SetupFile:
                case ApplicationIconType.Streaming:
                case ApplicationIconType.UserConfigured:
                    resourceName = m_pubStreamingName;
                    break;

                default:
                    resourceName = m_pubAppName;
                    break;
            }

            return String.Format(CultureInfo.InvariantCulture,  "{0}.{1}.ico", m_resourcePrefix, resourceName);
        }

        internal static byte[] GetTypeDefaultIconStream(string resourceName)
        {
            // The type's namespace is prefixed to the name, so resources must sit under the
            // IconModel namespace; a missing resource gives null and the icon is simply skipped.
            Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(typeof(IconModel), resourceName);
            if (stream == null)
            {
                return null;
            }

            byte[] temp = new byte[stream.Length];
            // A single Read is assumed to fill the whole buffer.
            stream.Read(temp, 0, temp.Length);

            return temp;
        }

        /// <summary>
        /// Expends fileName into a list of possible files on a remote machine
        /// based on the serverName parameter
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="serverName"></param>
        /// <returns></returns>
        static IEnumerable<string> MakeRemoteFileNames(string fileName, string serverName)
        {
            // A name with no extension is tried as given and then with ".exe", in that order, for
            // every candidate location.
            bool tryExeExt = string.IsNullOrEmpty(Path.GetExtension(fileName));

            foreach (string fname in _MakeRemoteFileNames(fileName, serverName))
            {
                yield return fname;

                if (tryExeExt)
                {
                    yield return fname + ".exe";
                }
            }
        }

        /// <summary>
        /// To support remote icon extraction, the caller on local machine will generate
        /// several possible names to access on remote machine, this is to ensure the 
        /// one file on any kind of remote machine could always get access and icon extracted.
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="serverName"></param>
        /// <returns></returns>
        static IEnumerable<string> _MakeRemoteFileNames(string fileName, string serverName)
        {
            Uri fileUri;
            // Check if "$var$" format
            fileName = IconItf.ExpandEnvironmentVariables(fileName, serverName);

            // if fileName is an unc path, we do not need to do further processing
            if (Uri.TryCreate(fileName, UriKind.Absolute, out fileUri) &&
                fileUri.IsUnc)
            {
                yield return fileName;
                yield break;
            }

            if (IsServerLocal(serverName))
            {
                // local server, we can use file name directly
                if (Path.IsPathRooted(fileName))
                {
                    // use the fileName directly
                    yield return fileName;
                    yield break;
                }

                // relative path, try system folders
                string systemFolder = Environment.GetFolderPath(Environment.SpecialFolder.System);
                string windowsFolder = Path.GetDirectoryName(systemFolder);

                // System32 folder
                yield return Path.Combine(systemFolder, fileName);
                // Windows folder
                yield return Path.Combine(windowsFolder, fileName);
                yield break;
            }

            // not local server, we need to build UNC path
            if (Path.IsPathRooted(fileName))
            {
                IDictionary<string, string> shareList;
                try
                {
                    // Any failure listing shares yields no candidates, which the caller reports as
                    // CannotReadLocation.
                    shareList = IconItf.GetServerShares(serverName);
                }
                catch (Exception)
                {
                    // we cannot access remote server, skip it
                    yield break;
                }

                // could the fileName based on root of any share
                foreach (KeyValuePair<string, string> kvp in shareList)
                {
                    // Each share whose local path prefixes the file gives one UNC candidate; for a
                    // share mapping "C:\" to "\\srv\C$", "C:\app\x.exe" becomes
                    // "\\srv\C$\app\x.exe".
                    if (fileName.StartsWith(kvp.Key, StringComparison.OrdinalIgnoreCase))
                        yield return Path.Combine(kvp.Value, fileName.Substring(kvp.Key.Length));
                }
            }
            else
            {
                // according MSDN documentation:
                // "Any path relative to ADMIN$ from the system root directory" could be obtained, try "system32" first
                yield return String.Format(CultureInfo.InvariantCulture,  @"\\{0}\ADMIN$\system32\{1}", serverName, fileName);
                yield return String.Format(CultureInfo.InvariantCulture,  @"\\{0}\ADMIN$\{1}", serverName, fileName);
            }
        }

        static bool IsServerLocal(string serverName)
        {
            // A null or empty server name means the local machine.
            if (string.IsNullOrEmpty(serverName))
                return true;
            if (serverName.Equals("localhost", StringComparison.OrdinalIgnoreCase))
                return true;
            if (serverName.Equals(Environment.MachineName, StringComparison.OrdinalIgnoreCase))
                return true;

            return false;
        }

        [SuppressMessage("Microsoft.Usage", "CA2200:RethrowToPreserveStackDetails", Justification = "we expected the exception to be caught and rethrowed as a cmdlet error")]
        static string ExtractExecutable(string commandLine)
        {
            // first try quoted item
            if (commandLine.StartsWith("\"", StringComparison.OrdinalIgnoreCase))
            {
                int index = commandLine.IndexOf("\"", 1, StringComparison.OrdinalIgnoreCase);

                // index > 1 rejects an empty pair of quotes; with no closing quote the whole line
                // is returned.
                if (index > 1 && index < commandLine.Length)
                {
                    return commandLine.Substring(1, index - 1);
                }
            }
            else
            {
                // non quoted item, extract place-to-place until meeting one
                // exe file
                for (int i = 0; i < commandLine.Length; i++)
                {
                    // Cuts at each space in turn, so "C:\Program Files\a.exe -x" first tests
                    // "C:\Program", then "C:\Program Files\a.exe" and returns it.
                    if (Char.IsWhiteSpace(commandLine, i))
                    {
                        // validate
                        string exe = commandLine.Substring(0, i);

                        // check if is a executable file
                        if (HasExeExtension(exe))
                        {
                            return exe;
                        }
                    }
                }
            }

            // we could not separate exe file, return the whole line
            return commandLine;
        }

        /// <summary>
        /// The know executable extensions
        /// </summary>
        static string[] exeExtensions = new string[]{ ".exe", ".com", ".bat", ".cmd" };

        /// <summary>
        /// Check if the file name has a exe file extension
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        [SuppressMessage("Microsoft.Globalization", "CA1309:UseOrdinalStringComparison", Justification = "String could contain different culture strings")]
        [SuppressMessage("Microsoft.Globalization", "CA1304:SpecifyCultureInfo", Justification = "The check is insensitive on current culture")]
        static bool HasExeExtension(string fileName)
        {
            foreach (string s in exeExtensions)
            {
                // Matching is case-insensitive, so "APP.EXE" counts as an executable.
                if (fileName.EndsWith(s, StringComparison.CurrentCultureIgnoreCase))
                {
                    return true;
                }
            }

            return false;
        }

        internal void GetIconStreamsByFileName(string fileName, string server)
        {
            // Forces full enumeration so the errors at the end of the iterator are recorded.
            AddRange(GetIconStreamByFileName(fileName, server));
        }
    }
}
