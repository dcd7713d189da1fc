using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Security;
using Microsoft.Win32;
using System.Text;

namespace Obrotro.Common.Commands
{
    /// <summary>
    /// Helper class which does the environment variable expansion.
    ///
    /// This class takes advantage of the behaviour that Environment.ExpandEnvironmentVariables
    /// will keep the annotated variable if it does not know the variable.  This allows us to
    /// build a mapping of environment variables into their expanded value and then pass this
    /// to the method.
    /// </summary>
    public sealed class EnvironmentVariableExpansion: IDisposable
    {
#pragma warning disable 1591
        #region Constants
        /// <summary>
        /// Registry value names under this key are read as-is, so REG_EXPAND_SZ values come back
        /// with their own %...% references, which GetRemoteEnvironmentVariable then expands.
        /// </summary>
        private const string NormalSystemEnvironmentVariableKey = @"SYSTEM\CurrentControlSet\Control\Session Manager\Environment";
        private const string SysRootEnvironmentVariableKey = @"SOFTWARE\Microsoft\Windows NT\CurrentVersion";
        private const string SpecialSystemEnvironmentVariableKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion";
        #endregion
#pragma warning restore 1591

        #region Static fields
        /// <summary>
        /// Maps an environment variable name to the value name under the special key; lookups
        /// ignore case, so "programfiles" also matches.
        /// </summary>
        private static readonly IDictionary<string, string> SpecialVarMap = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            {"CommonProgramFiles", "CommonFilesDir"},
            {"CommonProgramFiles(x86)", "CommonFilesDir (x86)"},
            {"CommonProgramW6432", "CommonW6432Dir"},
            {"ProgramFiles", "ProgramFilesDir"},
            {"ProgramFiles(x86)", "ProgramFilesDir (x86)"},
            {"ProgramW6432", "ProgramW6432Dir"},
        };

        /// <summary>
        /// Order matters in ReverseEnvironmentVariables: the first variable whose value prefixes
        /// the path wins, so ProgramFiles is tried before ProgramFiles(x86).
        /// </summary>
        private static readonly string[] CommonEnvironmentVariables =
            new[]
            {
                "ProgramFiles", "ProgramFiles(x86)", "CommonProgramFiles", "CommonProgramFiles(x86)", "SystemRoot", "windir", "SystemDrive"
            };
        #endregion

        #region Fields
        private readonly string _server;
        /// <summary>
        /// Cache of values already fetched from the remote registry, keyed with the default
        /// case-sensitive comparer, so "Path" and "PATH" are fetched and stored separately.
        /// </summary>
        private readonly Dictionary<string, string> _variables = new Dictionary<string, string>();

        /// <summary>
        /// Each key has a "Set" flag so a failed open (null) is remembered and not retried on every
        /// lookup.
        /// </summary>
        private bool _remoteHiveSet;
        private RegistryKey _remoteHive;

        private bool _sysEnvVarKeySet;
        private RegistryKey _sysEnvVarKey;

        private bool _sysRootKeySet;
        private RegistryKey _sysRootKey;

        private bool _specialVarKeySet;
        private RegistryKey _specialVarKey;
        #endregion

        #region Constructor
        /// <summary>
        /// ctor.  If server is null or empty, values will be retrieved from the local machine.
        /// </summary>
        /// <param name="server">server FQDN</param>
        public EnvironmentVariableExpansion(string server)
        {
            _server = server;
        }
        #endregion

        /// <summary>
        /// Expands the supplied string (which must begin with the UNC prefix) securely, i.e. ensure that all commands are executed on the server.
        /// </summary>
        /// <param name="file"></param>
        /// <returns></returns>
        public string ExpandEnvironmentVariables(string file)
        {
            // If there are no environment variables in the string, then there is nothing to do.
            if (!file.Contains('%'))
            {
                return file;
            }

            // If we are not querying the remote server, we can rely on the native expansion method.
            if (string.IsNullOrEmpty(_server) || _server.Equals(Environment.MachineName, StringComparison.OrdinalIgnoreCase))
            {
                // The local machine is expanded natively; a server name equal to this machine
                // counts as local.
                return Environment.ExpandEnvironmentVariables(file);
            }

            // Walks the string one %name% pair at a time, e.g. "%SystemRoot%\x" with SystemRoot
            // "C:\Windows" gives "C:\Windows\x".
            var result = new StringBuilder();

            var startPos = 0;
            while (startPos < file.Length)
            {
                var idxVarStart = file.IndexOf('%', startPos);

                // No more variables so just return.
                if (idxVarStart == -1)
                {
                    result.Append(file.Substring(startPos));
                    return result.ToString();
                }

                // Copy the text up to the next environment variable.
                result.Append(file.Substring(startPos, idxVarStart - startPos));

                // If there is only a single environment variable, just return the supplied string.
                var idxVarEnd = file.IndexOf('%', idxVarStart + 1);
                if (idxVarEnd == -1)
                {
                    // An unmatched '%' returns the whole input unchanged, discarding any expansion
                    // done so far.
                    return file;
                }

                // If there is no variable or the variable contains a '%', just return the supplied string.
                var varName = file.Substring(idxVarStart + 1, idxVarEnd - idxVarStart - 1);
                if (string.IsNullOrEmpty(varName))
                {
                    // "%%" gives an empty name, which also returns the input unchanged.
                    return file;
                }

                // If the variable name is just over 255 chars long (MAX_PATH), just return the supplied string.
                if (varName.Length > 255)
                {
                    // Names longer than 255 characters are not looked up; the input comes back
                    // unchanged.
                    return file;
                }

                // If the variable name contains white space, just return the supplied string.
                foreach (var c in varName)
                {
                    if (char.IsWhiteSpace(c))
                    {
                        return file;
                    }
                }

                // Either fetch or backup the environment variable value.
                string varValue;
                // An unknown variable is cached as an empty string, not null, so it expands to
                // nothing rather than staying as %name%.
                if (!_variables.TryGetValue(varName, out varValue))
                {
                    varValue = GetRemoteEnvironmentVariable(varName);
                    _variables[varName] = varValue;
                }

                if (varValue != null)
                {
                    result.Append(varValue);
                }

                // Advance the start position onto the next character after the variable.
                startPos = idxVarEnd + 1;
            }

            return result.ToString();
        }

        /// <summary>
        /// Get the value of an environment variable, including handling the special cases
        /// of specific variables in the registry.
        /// </summary>
        /// <param name="varName">environment variable name</param>
        /// <returns></returns>
        public string GetEnvironmentVariable(string varName)
        {
            // If no machine specified, then just call through to the usual method.
            if (string.IsNullOrEmpty(_server))
            {
                // Only a null or empty server uses the local environment here; unlike
                // ExpandEnvironmentVariables, a server equal to the local machine name still goes
                // through the registry.
                return Environment.GetEnvironmentVariable(varName);
            }

            // If the variable has already been processed, just return
            string value;
            if (!_variables.TryGetValue(varName, out value))
            {
                value = GetRemoteEnvironmentVariable(varName);
                _variables[varName] = value;
            }

            return value;
        }

        /// <summary>
        /// Replaces common values in the registry with their equivalent environment variable
        /// e.g. C:\Program Files -> %ProgramFiles%\.
        ///
        /// We do not do window/Windows and System/System32 as these are not variables in
        /// the traditional sense, in fact they are not even direct mappings.
        /// </summary>
        /// <param name="path">path to process</param>
        /// <returns></returns>
        public string ReverseEnvironmentVariables(string path)
        {
            // Try to find each environment variable value in the for the path.
            foreach (var var in CommonEnvironmentVariables)
            {
                var value = GetEnvironmentVariable(var);
                if (string.IsNullOrEmpty(value))
                {
                    continue;
                }

                // Adds a trailing separator so "C:\Program Files" does not match a path such as
                // "C:\Program Files2\a".
                if (!value.EndsWith(string.Empty + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase))
                {
                    value += Path.DirectorySeparatorChar;
                }

                if (path.StartsWith(value, StringComparison.OrdinalIgnoreCase))
                {
                    // For example, "C:\Program Files\App\a.exe" becomes
                    // "%ProgramFiles%\App\a.exe".
                    return "%" + var + "%" + Path.DirectorySeparatorChar + path.Substring(value.Length);
                }
            }

            return path;
        }

        #region private members
        /// <summary>
        /// Fetch environment variable from either the special or normal keys.
        /// </summary>
        /// <param name="varName">variable name</param>
        /// <returns>variable value</returns>
        private string GetRemoteEnvironmentVariable(string varName)
        {
            try
            {
                // Ascertain if this is requesting a value relating to the sysroot key.
                var isSysRootRequest = varName.Equals("SystemRoot", StringComparison.OrdinalIgnoreCase);
                var isSystemDriveRequest = varName.Equals("SystemDrive", StringComparison.OrdinalIgnoreCase);
                if (isSysRootRequest || isSystemDriveRequest)
                {
                    // SystemRoot and SystemDrive both come from the SystemRoot value; if it is
                    // missing, the lookup falls through to the later keys.
                    var sysRootKey = SysRootKey;
                    if (sysRootKey != null)
                    {
                        // Attempt to query the value.
                        var result = sysRootKey.GetValue("SystemRoot", null, RegistryValueOptions.DoNotExpandEnvironmentNames);
                        if (result != null)
                        {
                            var resultString = result.ToString();
                            if (isSysRootRequest)
                            {
                                return resultString;
                            }

                            // Remove trailing '\' for system drive requests.
                            var root = Path.GetPathRoot(resultString);
                            // For example, "C:\Windows" gives the root "C:\", returned as "C:".
                            return root.TrimEnd(Path.DirectorySeparatorChar);
                        }
                    }
                }

                // Attempt to use the static variable name mapping in special cases.
                string varNameMap;
                if (SpecialVarMap.TryGetValue(varName, out varNameMap))
                {
                    var specialKey = SpecialVarKey;
                    if (specialKey != null)
                    {
                        var result = specialKey.GetValue(varNameMap, null, RegistryValueOptions.DoNotExpandEnvironmentNames);
                        if (result != null)
                        {
                            return result.ToString();
                        }
                    }
                }

                // Otherwise, if we have the common root opened, fetch the value and return
                // the remote value.  Note that we cannot use the Environment.Get.. method
                // as it is hooked up to the local machine's registry for obvious reasons.
                var sysEnvVarKey = SystemEnvironmentVariableKey;
                if (sysEnvVarKey != null)
                {
                    var result = sysEnvVarKey.GetValue(varName, null, RegistryValueOptions.DoNotExpandEnvironmentNames);
                    // Once the environment key is open, a missing value returns an empty string
                    // without trying anything else.
                    if (result == null)
                    {
                        return string.Empty;
                    }

                    // Expand nested references against the same server; a value that refers to
                    // itself sees an empty string for that reference.
                    _variables[varName] = string.Empty;
                    return ExpandEnvironmentVariables(result.ToString());
                }
            }
            catch (SecurityException)
            {
                // Just return an empty string.
            }
            catch (IOException)
            {
                // Just return an empty string.
            }
            catch (UnauthorizedAccessException)
            {
                // Just return an empty string. 
            }

            // Every failure, including an unreachable server, ends up here as an empty string,
            // which callers cannot tell apart from an empty value.
            return string.Empty;
        }

        /// <summary>
        /// The base registry handle.
        /// </summary>
        private RegistryKey RemoteHive
        {
            get
            {
                if (!_remoteHiveSet)
                {
                    // Opened on first use; a null result is also recorded, so the connection is
                    // attempted only once per instance.
                    RemoteHive = GetRemoteHive();
                }

                return _remoteHive;
            }
            set
            {
                _remoteHive = value;
                _remoteHiveSet = true;
            }
        }

        /// <summary>
        /// Fetch the base key for LocalMachine - this is only called once.
        /// </summary>
        /// <returns>Base registry key or null</returns>
        private RegistryKey GetRemoteHive()
        {
            try
            {
                // Connects to the remote registry service on _server; this may block on the
                // network.
                return RegistryKey.OpenRemoteBaseKey(RegistryHive.LocalMachine, _server);
            }
            catch (IOException)
            {
                // Return null, will need to be handled
            }
            catch (SecurityException)
            {
                // Return null, will need to be handled
            }
            catch (UnauthorizedAccessException)
            {
                // Return null, will need to be handled
            }

            return null;
        }

        /// <summary>
        /// Obtain the registry key for the SystemEnvironmentVariableKey, opening it if not done so already.
        /// Returns null on an error.
        /// </summary>
        public RegistryKey SystemEnvironmentVariableKey
        {
            get
            {
                if (!_sysEnvVarKeySet)
                {
                    SystemEnvironmentVariableKey = GetSysEnvVarKey();
                }

                return _sysEnvVarKey;
            }
            set
            {
                _sysEnvVarKey = value;
                _sysEnvVarKeySet = true;
            }
        }

        /// <summary>
        /// Fetch the system environment variable key.  This is only called once.
        /// </summary>
        /// <returns>Sub registry key or null</returns>
        private RegistryKey GetSysEnvVarKey()
        {
            try
            {
                // The subkey is opened read-only.
                return RemoteHive == null ? null : RemoteHive.OpenSubKey(NormalSystemEnvironmentVariableKey, false);
            }
            catch (SecurityException)
            {
                // Return null, will need to be handled
            }

            return null;
        }

        /// <summary>
        /// Obtains the registry handle to the sys root key. This is used to query environment variables which are relative to the system root. This should only be called once.
        /// </summary>
        public RegistryKey SysRootKey
        {
            get
            {
                if (!_sysRootKeySet)
                {
                    SysRootKey = GetSysRootKey();
                }

                return _sysRootKey;
            }
            set
            {
                _sysRootKey = value;
                _sysRootKeySet = true;
            }
        }

        /// <summary>
        /// Fetch the sys root key.  This is only called once.
        /// </summary>
        /// <returns>Sub registry key or null</returns>
        private RegistryKey GetSysRootKey()
        {
            try
            {
                return RemoteHive == null ? null : RemoteHive.OpenSubKey(SysRootEnvironmentVariableKey, false);
            }
            catch (SecurityException)
            {
                // Return null, will need to be handled
            }

            return null;
        }

        /// <summary>
        /// Obtains the registry handle to the special sys root key. This is needed for CommonProgramFiles and any non x64-specific Op32-bit executables, such as iexplorer.exe. This should only be called once.
        /// </summary>
        public RegistryKey SpecialVarKey
        {
            get
            {
                if (!_specialVarKeySet)
                {
                    SpecialVarKey = GetSpecialVarKey();
                }

                return _specialVarKey;
            }
            set
            {
                _specialVarKey = value;
                _specialVarKeySet = true;
            }
        }

        /// <summary>
        /// Fetch the special sys root key.  This is only called once.
        /// </summary>
        /// <returns></returns>
        private RegistryKey GetSpecialVarKey()
        {
            try
            {
                return RemoteHive == null ? null : RemoteHive.OpenSubKey(SpecialSystemEnvironmentVariableKey, false);
            }
            catch (SecurityException)
            {
                // Return null, will need to be handled
            }

            return null;
        }
        #endregion

        #region IDisposable Members
        /// <summary>
        /// Closes only the keys that were actually opened; because the fields are not cleared
        /// afterwards, a second call closes them again.
        /// </summary>
        public void Dispose()
        {
            // Close all opened registry keys.
            if (_specialVarKey != null)
            {
                _specialVarKey.Close();
            }
            if (_sysRootKey != null)
            {
                _sysRootKey.Close();
            }
            if (_sysEnvVarKey != null)
            {
                _sysEnvVarKey.Close();
            }
            if (_remoteHive != null)
            {
                _remoteHive.Close();
            }

            // We do not need to be in the finalization queue.
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
