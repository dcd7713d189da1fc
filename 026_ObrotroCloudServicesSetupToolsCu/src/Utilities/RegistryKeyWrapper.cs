/*
 * Wraps a RegistryKey behind IRegistryKey, forwarding value, subkey and access-control calls to
 * it. Subkeys it opens are wrapped in turn, and a missing subkey yields null. Dispose releases the
 * underlying key once; a second call does nothing.
 */
namespace Obrotro.CloudServices.SetupTools.CustomActions.Utilities
{
  using System;
  using System.Security.AccessControl;
  using Obrotro.CloudServices.SetupTools.CustomActions.Interfaces;
  using Microsoft.Win32;

  public sealed class RegistryKeyWrapper : IRegistryKey, IDisposable
  {
    public RegistryKeyWrapper(RegistryKey registryKey)
    {
      Key = registryKey;
      // The name is copied at construction and is not re-read from the key afterwards.
      Name = registryKey.Name;
    }
    public string Name { get; set; }

    public int SubKeyCount => Key.SubKeyCount;

    public object GetValue(string name)
    {
      return Key.GetValue(name);
    }

    public object GetValue(string name, object defaultValue)
    {
      return Key.GetValue(name, defaultValue);
    }

    public void SetValue(string name, object value)
    {
      Key.SetValue(name, value);
    }

    public IRegistryKey OpenSubKey(string name, bool writable)
    {
      var subKey = Key.OpenSubKey(name, writable);
      // A missing subkey gives null; a found one is a new wrapper that the caller must dispose
      // separately.
      return subKey == null ? null : new RegistryKeyWrapper(subKey);
    }

    public IRegistryKey OpenSubKey(string name)
    {
      var subKey = Key.OpenSubKey(name);
      return subKey == null ? null : new RegistryKeyWrapper(subKey);
    }

    public string[] GetSubKeyNames()
    {
      return Key.GetSubKeyNames();
    }

    public string[] GetValueNames()
    {
      return Key.GetValueNames();
    }

    public RegistryValueKind GetValueKind(string name)
    {
      return Key.GetValueKind(name);
    }

    /// <summary>
    /// The one-argument DeleteSubKey throws when the subkey is missing or has children, unlike the
    /// RegistryHelper deletes, which ignore a missing key.
    /// </summary>
    public void DeleteSubKey(string subKeyName)
    {
      Key.DeleteSubKey(subKeyName);
    }

    public void SetAccessControl(RegistrySecurity registrySecurity)
    {
      Key.SetAccessControl(registrySecurity);
    }

    public void Close()
    {
      // Close can run before or after Dispose; the null check covers a wrapper built around a null
      // key.
      Key?.Close();
    }

    #region IDisposable Members

    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    #endregion

    #region Private Methods

    private void Dispose(bool disposing)
    {
      // If is already been disposed, don't dispose it again.
      if (IsDisposed)
        return;

      // Set before releasing, so a repeated Dispose returns early even if release throws.
      IsDisposed = true;

      if (!disposing || Key == null)
        return;

      Key?.Dispose();
    }
    #endregion

    #region Properties
    private RegistryKey Key { get; }

    private bool IsDisposed { get; set; }
    #endregion
  }
}
