/*
 * Disposable wrapper over one registry key, covering value reads and writes, subkey navigation and
 * access control. The actions here open one key per operation and dispose it through using or a
 * finally block once their values are set.
 */
using Microsoft.Win32;
using System;
using System.Security.AccessControl;

namespace Obrotro.CloudServices.SetupTools.CustomActions.Interfaces
{
    public interface IRegistryKey : IDisposable
    {
        string Name { get; set; }

        int SubKeyCount { get; }

        object GetValue(string name);

        object GetValue(string name, object defaultValue);

        void SetValue(string name, object value);

        IRegistryKey OpenSubKey(string name, bool writable);

        IRegistryKey OpenSubKey(string name);

        string[] GetSubKeyNames();

        string[] GetValueNames();

        RegistryValueKind GetValueKind(string name);

        void DeleteSubKey(string subKeyName);

        void SetAccessControl(RegistrySecurity registrySecurity);

        void Close();
    }
}
