/*
 * Turns a published application's command line into icon bytes, or falls back to icons embedded in
 * the assembly as manifest resources. GetIconStreamByFileName strips arguments with
 * ExtractExecutable, asks MakeRemoteFileNames for candidate paths (local system folders, server
 * share mappings or ADMIN$ guesses), and lazily yields every icon read from each candidate that
 * opens. Errors go to the ErrorHandler only after enumeration reaches its end, so a caller that
 * stops early records none. The default-icon methods map an ApplicationType to a resource name
 * under the Icons prefix and read that resource whole.
 */
using System;
using System.IO;
using System.Globalization;
using System.Collections.Generic;
using Obrotro.IMA;
using Obrotro.IMA.Interop;
using Obrotro.XenApp.Commands;

namespace Obrotro.XenApp.Service
{
    internal static class IconConverter
    {
        /// <summary>
        /// Resource names take the form "Icons.&lt;name&gt;.ico", for example
        /// "Icons.000_Prelaunch_Combo_2k.ico", and are looked up relative to CommandsService's
        /// namespace.
        /// </summary>
        private const string m_resourcePrefix = "Icons";

        private const string m_pubAppName = "005_PublishedApp_Combo_Vista";
        private const string m_pubContentName = "005_PublishedContent_Combo_Vista";
        private const string m_pubDesktopName = "005_PublishedDesktop_Combo_Vista";
        private const string m_pubStreamingName = "000_Streaming_Combo_Vista";

        private const string m_PreLaunchAppIcon = "000_Prelaunch_Combo_2k";

        /// <summary>
        /// As an iterator, nothing here runs, including the null check, until the result is first
        /// enumerated.
        /// </summary>
        internal static IEnumerable<byte[]> GetIconStreamByFileName(string fileName, string serverName, ErrorHandler handler)
        {
            if (fileName == null)
                throw new ArgumentNullException("fileName");

            var _fileName = ExtractExecutable(fileName);

            // Two flags separate two failures: no candidate could be opened at all, or every
            // opened file held no icon.
            bool hasIcon = false;
            bool successfulRead = false;
            foreach (string remote in MakeRemoteFileNames(_fileName, serverName))
            {
                IEnumerable<byte[]> streams;

                try
                {
                    streams = ImaInterop.IconConverter.ExtractIconsFromFile(remote);
                    successfulRead = true;
                }
                catch (Exception)
                {
                    // A candidate that cannot be opened is skipped and the next path is tried.
                    continue;
                }

                // Icons from every readable candidate are yielded, not just those from the first
                // one that opens.
                foreach (var ico in streams)
                {
                    hasIcon = true;
                    yield return ico;
                }
            }

            // If MakeRemoteFileNames yields no paths (for example, the share lookup failed),
            // successfulRead stays false and CannotReadLocation is reported.
            if (!successfulRead)
                handler.AddError(LocalizedStrings.CannotReadLocation(fileName),
                                 "CannotReadLocation", IMAResult.Failure, fileName);
            else if (hasIcon == false)
                handler.AddError(LocalizedStrings.HasNoIcon(fileName),
                                 "HasNoIcon", IMAResult.Failure, fileName);
        }

        internal static byte[] GetTypeDefaultIconStream(ApplicationType appType)
        {
            return GetTypeDefaultIconStream(GetResourceNameByType(appType));
        }

        internal static byte[] GetPreLaunchIconStream()
        {
            return GetTypeDefaultIconStream(GetFullIconResourceName(m_PreLaunchAppIcon));
        }

        internal static byte[] GetTypeDefaultIconStream(string resourceName)
        {
            // Returns null when no resource with that name exists, so callers must handle a
            // missing default icon.
            Stream stream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(typeof(CommandsService), resourceName);
            if (stream == null)
                return null;

            byte[] bytes = new byte[stream.Length];
            stream.Read(bytes, 0, bytes.Length);
            return bytes;
        }

        internal static string GetFullIconResourceName(string iconName)
        {
            return String.Format(CultureInfo.InvariantCulture, "{0}.{1}.ico", m_resourcePrefix, iconName);
        }

        internal static string GetResourceNameByType(ApplicationType appType)
        {
            string iconName;

            // All four streamed types share the streaming icon; any type not listed falls back to
            // the published-application icon.
            switch (appType)
            {
                case ApplicationType.Content: iconName = m_pubContentName; break;
                case ApplicationType.ServerDesktop: iconName = m_pubDesktopName; break;
                case ApplicationType.ServerInstalled: iconName = m_pubAppName; break;
                case ApplicationType.StreamedToServer: // fall through
                case ApplicationType.StreamedToClient: // fall through
                case ApplicationType.StreamedToClientOrInstalled: // fall through
                case ApplicationType.StreamedToClientOrStreamedToServer: iconName = m_pubStreamingName; break;
                default: iconName = m_pubAppName; break;
            }

            return GetFullIconResourceName(iconName);
        }


        /// <summary>
        /// Yields candidate paths in the order they should be tried. A name without an extension
        /// gets ".exe", so "notepad" becomes "notepad.exe".
        /// </summary>
        static IEnumerable<string> MakeRemoteFileNames(string fileName, string serverName)
        {
            // Add an .exe extension if none is specified
            if (Path.GetExtension(fileName) == string.Empty)
                fileName += ".exe";

            // A UNC path such as \\srv\apps\a.exe is already reachable from anywhere and is used
            // as is.
            Uri uriResult;
            if (Uri.TryCreate(fileName, UriKind.Absolute, out uriResult)
                && uriResult.IsUnc)
            {
                // UNC path that was already provided, return unaltered
                yield return fileName;
            }

            else if (IsServerLocal(serverName))
            {
                if (Path.IsPathRooted(fileName))
                {
                    yield return fileName;
                }
                else
                {
                    // With a system folder of C:\Windows\system32, "notepad.exe" yields
                    // C:\Windows\system32\notepad.exe and then C:\Windows\notepad.exe, because
                    // GetDirectoryName returns the parent folder.
                    var sysDir = Environment.GetFolderPath(Environment.SpecialFolder.System);

                    var sysDrive = Path.GetDirectoryName(sysDir);
                    yield return Path.Combine(sysDir, fileName);
                    yield return Path.Combine(sysDrive, fileName);
                }
            }
            else
            {
                IDictionary<string, string> serverShares;

                if (Path.IsPathRooted (fileName))
                {
                    try
                    {
                        // Share keys are matched as case-insensitive prefixes of the local path.
                        // The rest of the path after the key is combined with the share's value,
                        // and every matching share yields one candidate.
                        serverShares = ImaInterop.IconConverter.GetServerShares(serverName);
                    }
                    catch (Exception)
                    {
                        // When shares cannot be listed, no candidates are produced, and the caller
                        // then reports CannotReadLocation.
                        yield break;
                    }

                    foreach (var share in serverShares)
                    {
                        if (fileName.StartsWith(share.Key, StringComparison.OrdinalIgnoreCase))
                            yield return Path.Combine(share.Value, fileName.Substring(share.Key.Length));
                    }
                }
                else // construct as very best we can 
                {
                    // For a relative name on a remote server, this tries system32 and then the
                    // Windows folder through the ADMIN$ share, the same order as the local case.
                    yield return string.Format(CultureInfo.InvariantCulture, @"\\{0}\ADMIN$\system32\{1}", serverName, fileName);
                    yield return string.Format(CultureInfo.InvariantCulture, @"\\{0}\ADMIN$\{1}", serverName, fileName);
                }
            }
        }

        /// <summary>
        /// Null or empty, "localhost" and this machine's name count as local; any other alias, such
        /// as an IP address, is treated as remote.
        /// </summary>
        static bool IsServerLocal(string serverName)
        {
            if (string.IsNullOrEmpty(serverName))
                return true;

            if (serverName.Equals("localhost", StringComparison.OrdinalIgnoreCase))
                return true;

            if (serverName.Equals(Environment.MachineName, StringComparison.OrdinalIgnoreCase))
                return true;

            return false;
        }

        /// <summary>
        /// For a quoted command line, returns the text inside the first pair of quotes:
        /// "\"C:\Program Files\a.exe\" /x" gives C:\Program Files\a.exe. Empty quotes or a missing
        /// closing quote return the whole input. An unquoted line is cut at the first whitespace
        /// whose prefix HasExeExtension accepts, so "C:\My App\run.exe -q" tries "C:\My" and then
        /// "C:\My App\run.exe". If no prefix qualifies, the whole line is returned.
        /// </summary>
        internal static string ExtractExecutable(string commandLine)
        {
            if (commandLine.StartsWith("\"", StringComparison.OrdinalIgnoreCase))
            {
                int index = commandLine.IndexOf("\"", 1, StringComparison.OrdinalIgnoreCase);
                if (index > 1 && index < commandLine.Length)
                    return commandLine.Substring(1, index - 1);
            }
            else
            {
                for (int i = 0; i < commandLine.Length; ++i)
                {
                    if (Char.IsWhiteSpace(commandLine, i))
                    {
                        string result = commandLine.Substring(0, i);
                        if (AppConverter.HasExeExtension(result))
                            return result;
                    }
                }
            }

            return commandLine;
        }
    }
}
