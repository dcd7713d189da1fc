/*
 * Adapts a Microsoft.Win32.RegistryKey to the IRegistryKey interface by forwarding each call to
 * the one wrapped key, so code written against IRegistryKey can be handed a fake in tests. Methods
 * that open or create subkeys wrap any non-null result in a new RegistryKeyWrap and pass null
 * through unchanged, keeping RegistryKey's null-when-missing contract. Each returned wrapper holds
 * its own underlying key, so callers dispose every wrapper they receive as well as the parent.
 */
using System;
using System.Security.AccessControl;

using Microsoft.Win32;

namespace Obrotro.CloudServices.AgentFoundation.Common.Registry
{
    /// <summary>
    /// Wraps the functionality from RegistryKey allowing unit testing of classes
    /// that use RegistryKey.
    /// </summary>
    public sealed class RegistryKeyWrap : IRegistryKey, IDisposable
    {
        /// <summary>
        /// The wrapper owns this key: Dispose closes it, and RegistryKeyInstance hands out this
        /// same instance, which cannot be used after the wrapper is disposed.
        /// </summary>
        private readonly RegistryKey _registryKey;

        public void Dispose()
        {
            _registryKey.Dispose();
        }

        public RegistryKeyWrap(RegistryKey registryKey)
        {
            _registryKey = registryKey;
        }

        /// <inheritdoc />
        public IRegistryKey OpenSubKey(string name)
        {
            // RegistryKey.OpenSubKey(string) opens the subkey read-only and yields null when it
            // does not exist; that null is returned as is rather than wrapped.
            var openSubKey = _registryKey.OpenSubKey(name);
            if (openSubKey != null)
            {
                return new RegistryKeyWrap(openSubKey);
            }

            return null;
        }

        /// <inheritdoc />
        public IRegistryKey OpenSubKey(string name, RegistryKeyPermissionCheck permissionCheck)
        {
            // Passing RegistryKeyPermissionCheck.ReadWriteSubTree is what makes the returned key
            // writable, unlike the single-argument overload.
            var openSubKey = _registryKey.OpenSubKey(name, permissionCheck);
            if (openSubKey != null)
            {
                return new RegistryKeyWrap(openSubKey);
            }

            return null;
        }

        /// <inheritdoc />
        public IRegistryKey CreateSubKey(string name)
        {
            // CreateSubKey opens the subkey if it already exists and creates it otherwise, in both
            // cases with write access.
            var createSubKey = _registryKey.CreateSubKey(name);
            if (createSubKey != null)
            {
                return new RegistryKeyWrap(createSubKey);
            }

            return null;
        }

        /// <inheritdoc />
        public IRegistryKey CreateSubKey(string name, RegistryKeyPermissionCheck permissionCheck)
        {
            var createSubKey = _registryKey.CreateSubKey(name, permissionCheck);
            if (createSubKey != null)
            {
                return new RegistryKeyWrap(createSubKey);
            }

            return null;
        }
        
        /// <inheritdoc />
        public IRegistryKey CreateSubKey(string name, RegistryKeyPermissionCheck permissionCheck, RegistrySecurity security)
        {
            var createSubKey = _registryKey.CreateSubKey(name, permissionCheck, security);
            if (createSubKey != null)
            {
                return new RegistryKeyWrap(createSubKey);
            }

            return null;
        }

        /// <inheritdoc />
        public object GetValue(string name)
        {
            // Yields null when the value name is absent; the two-argument overload below yields
            // defaultValue instead.
            return _registryKey.GetValue(name);
        }

        /// <inheritdoc />
        public object GetValue(string name, object defaultValue)
        {
            return _registryKey.GetValue(name, defaultValue);
        }

        /// <inheritdoc />
        public string[] GetSubKeyNames()
        {
            return _registryKey.GetSubKeyNames();
        }

        /// <inheritdoc />
        public string Name
        {
            get { return _registryKey.Name; }
        }

        /// <inheritdoc />
        public void SetValue(string name, object value)
        {
            _registryKey.SetValue(name, value);
        }

        /// <inheritdoc />
        public void DeleteSubKeyTree(string subKey)
        {
            _registryKey.DeleteSubKeyTree(subKey);
        }

        /// <summary>
        /// Exposes the raw key for APIs that need a real RegistryKey; it remains owned by this
        /// wrapper.
        /// </summary>
        public RegistryKey RegistryKeyInstance
        {
            get
            {
                return _registryKey;
            }
        }

        /// <inheritdoc />
        public void SetValue(string name, object value, RegistryValueKind valueType)
        {
            _registryKey.SetValue(name, value, valueType);
        }

        /// <inheritdoc />
        public void DeleteValue(string name)
        {
            // RegistryKey.DeleteValue(string) throws ArgumentException when the named value does
            // not exist.
            _registryKey.DeleteValue(name);
        }

        /// <inheritdoc />
        public RegistryValueKind GetValueKind(string name)
        {
            return _registryKey.GetValueKind(name);
        }

        /// <inheritdoc />
        public string[] GetValueNames()
        {
            return _registryKey.GetValueNames();
        }
    }
}
