/*
 * Opens, creates and deletes keys under HKEY_LOCAL_MACHINE and HKEY_CURRENT_USER, wrapping each
 * opened key in RegistryKeyWrapper. Open and create return null instead of a wrapper when the
 * registry yields no key, so callers must check. Keys opened or created here use the native
 * registry view, and keys created here get the shared registry security descriptor on Windows;
 * EnsurePermissionsAreSet applies the same descriptor to an existing key.
 */
namespace Obrotro.CloudServices.SetupTools.CustomActions.Utilities
{
  using System;
  using System.Security.AccessControl;
  using Obrotro.CloudServices.AgentFoundation.Common.Registry;
  using Obrotro.CloudServices.SetupTools.CustomActions.Interfaces;

  using Microsoft.Win32;

  using CommonRegistryHelper = Obrotro.CloudServices.AgentFoundation.Common.Registry.RegistryHelper;
  using IRegistryKey = Obrotro.CloudServices.SetupTools.CustomActions.Interfaces.IRegistryKey;

  public sealed class RegistryHelper : IRegistryHelper
  {
    /// <summary>
    /// Chosen once per instance: on a 64-bit OS the 64-bit view is used, so a 32-bit process reads
    /// the same keys as native tools instead of the redirected 32-bit branch.
    /// </summary>
    private readonly RegistryView NativeView = Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32;
    public IRegistryKey OpenLocalMachineKey(string name)
    {
      // Read-only open; a missing key gives null, otherwise a wrapper the caller must dispose.
      var registryKey = OpenKey(RegistryHive.LocalMachine, NativeView, name, false);
      if (registryKey == null)
      {
        return null;
      }

      return new RegistryKeyWrapper(registryKey);
    }

    /// <summary>
    /// Writable open with value-setting and subkey-creation rights, under the same null-on-missing
    /// rule.
    /// </summary>
    public IRegistryKey OpenLocalMachineKeyRw(string name)
    {
      var registryKey = OpenKey(RegistryHive.LocalMachine, NativeView, name, true);
      if (registryKey == null)
      {
        return null;
      }

      return new RegistryKeyWrapper(registryKey);
    }

    public IRegistryKey OpenCurrentUserKeyRw(string name)
    {
      var registryKey = OpenKey(RegistryHive.CurrentUser, NativeView, name, true);
      if (registryKey == null)
      {
        return null;
      }

      return new RegistryKeyWrapper(registryKey);
    }

    public IRegistryKey CreateLocalMachineKey(string name)
    {
      var registryKey = CreateKey(RegistryHive.LocalMachine, NativeView, name);
      if (registryKey == null)
      {
        return null;
      }

      return new RegistryKeyWrapper(registryKey);
    }

    /// <summary>
    /// Goes through Registry.LocalMachine, whose view follows the process bitness rather than
    /// NativeView; false means a missing key is ignored instead of raising an error.
    /// </summary>
    public void DeleteLocalMachineKey(string name)
    {
      Registry.LocalMachine.DeleteSubKey(name, false);
    }

    public void DeleteCurrentUserKey(string name)
    {
      Registry.CurrentUser.DeleteSubKey(name, false);
    }

    public void EnsurePermissionsAreSet(IRegistryKey registryKey)
    {
      // Off Windows there are no Windows accounts to name in an ACL, so the key keeps the one it has.
      if (OperatingSystem.IsWindows())
        registryKey.SetAccessControl(CommonRegistryHelper.GetRegistrySecurity());
    }

    private RegistryKey OpenKey(RegistryHive hive, RegistryView view, string name, bool writable)
    {
      using (var baseKey = RegistryKey.OpenBaseKey(hive, view))
      {
        // Writable keys get ReadKey plus SetValue and CreateSubKey; otherwise only ReadKey.
        var rights = writable ? RegistryRights.ReadKey | RegistryRights.SetValue | RegistryRights.CreateSubKey : RegistryRights.ReadKey;
        // The returned subkey is its own handle and stays usable after the base key is disposed by
        // the using block.
        return baseKey.OpenSubKey(name, RegistryKeyPermissionCheck.ReadWriteSubTree, rights);
      }
    }

    private RegistryKey CreateKey(RegistryHive hive, RegistryView view, string name)
    {
      using (var baseKey = RegistryKey.OpenBaseKey(hive, view))
      {
        // New keys receive the shared registry security descriptor at creation time; off Windows, none (no Windows accounts).
        return baseKey.CreateSubKey(name, RegistryKeyPermissionCheck.ReadWriteSubTree, OperatingSystem.IsWindows() ? CommonRegistryHelper.GetRegistrySecurity() : null);
      }
    }
  }
}
