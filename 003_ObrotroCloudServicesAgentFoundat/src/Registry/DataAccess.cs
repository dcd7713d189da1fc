/*
 * Reads and writes values under HKLM through an injected IRegistry, which defaults to
 * RegistryWrap. Neither method throws: a failure is logged as a warning when a log context is
 * given, and a read then returns the caller's default. Reads convert the stored data to the
 * requested type. Writes open the key read-write, and a missing key is created first.
 */
using System;
using System.Security.AccessControl;
using System.Security.Principal;
using Obrotro.CloudServices.AgentFoundation.Common.Logging;
using Microsoft.Win32;

namespace Obrotro.CloudServices.AgentFoundation.Common.Registry
{
    public class DataAccess : IDataAccess
    {
        /// <summary>
        /// May be null, and so may its Log; either way failures are swallowed without any logging.
        /// </summary>
        private readonly ILogContext? _logContext;
        private readonly IRegistry _registry;

        public DataAccess(ILogContext? logContext = null, IRegistry? registry = null)
        {
            _logContext = logContext;
            _registry = registry ?? new RegistryWrap();
        }

        public T? GetRegistryValue<T>(string keyName, string propertyName, T? defaultValue)
        {
            try
            {
                // A missing key gives null here, so the null-conditional read below yields null
                // and the default is returned.
                using var subKey = _registry.LocalMachine.OpenSubKey(keyName);
                var data = subKey?.GetValue(propertyName);
                // Convert.ChangeType converts the raw value, so an int 1 read as string gives "1";
                // data that cannot convert throws and falls to the catch, returning the default.
                return data != null ? (T)Convert.ChangeType(data, typeof(T)) : defaultValue;
            }
            catch (Exception ex)
            {
                _logContext?.Log?.Warning("Unable to get registry value from property {0} on key {1} : {2}", propertyName, keyName, ex);
                return defaultValue;
            }
        }


        public void SetRegistryValue<T>(string keyName, string propertyName, T propertyValue)
        {
            try
            {
                using var registryKey = _registry.LocalMachine;
                // ReadWriteSubTree is needed because the key is written to; a read-only open would
                // make SetValue throw.
                using var subKey = registryKey.OpenSubKey(keyName, RegistryKeyPermissionCheck.ReadWriteSubTree);

                if (subKey == null)
                {
                    // A missing key is created with the restricted ACL from
                    // RegistryHelper.GetRegistrySecurity; existing keys keep their current ACL. Off Windows
                    // there are no Windows accounts to name in an ACL, so the key is created without one.
                    using var newSubKey = registryKey.CreateSubKey(keyName, RegistryKeyPermissionCheck.ReadWriteSubTree, OperatingSystem.IsWindows() ? RegistryHelper.GetRegistrySecurity() : null);
                    newSubKey?.SetValue(propertyName, propertyValue!);
                }
                else
                {
                    subKey.SetValue(propertyName, propertyValue!);
                }
            }
            catch (Exception ex)
            {
                // Errors such as denied access end here, so callers get no signal that the write
                // failed.
                _logContext?.Log?.Warning("Unable to set registry value of property {0} on key {1} : {2}", propertyName,
                    keyName, ex);
            }
        }
    }
}
