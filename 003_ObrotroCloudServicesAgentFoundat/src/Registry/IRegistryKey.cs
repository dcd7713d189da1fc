/*
 * Mirrors Microsoft.Win32 RegistryKey operations behind an interface. It covers opening and
 * creating subkeys with optional permission checks and security, and reading, writing and deleting
 * values. It also lists subkey and value names. Each key returned by OpenSubKey or CreateSubKey is
 * IDisposable, for the caller to dispose.
 */
using System;
using System.Security.AccessControl;
using Microsoft.Win32;

namespace Obrotro.CloudServices.AgentFoundation.Common.Registry
{
    public interface IRegistryKey : IDisposable
    {
        IRegistryKey OpenSubKey(string name);

        IRegistryKey OpenSubKey(string name, RegistryKeyPermissionCheck permissionCheck);

        IRegistryKey CreateSubKey(string name);

        IRegistryKey CreateSubKey(string name, RegistryKeyPermissionCheck permissionCheck);

        IRegistryKey CreateSubKey(string name, RegistryKeyPermissionCheck permissionCheck, RegistrySecurity security);

        void DeleteSubKeyTree(string subKey);

        object GetValue(string name);

        object GetValue(string name, object defaultValue);

        void SetValue(string name, object value);

        void SetValue(string name, object value, RegistryValueKind valueType);

        void DeleteValue(string name);

        RegistryValueKind GetValueKind(string name);

        string[] GetSubKeyNames();

        string[] GetValueNames();
        
        string Name { get; }
    }
}
