/*
 * Registry access by path under HKLM and the current user. ConfigureAgentFoundation treats a null
 * from OpenLocalMachineKeyRw as a missing key and then creates it.
 */
using Microsoft.Win32;
using System.Security.AccessControl;
using System.Security.Principal;

namespace Obrotro.CloudServices.SetupTools.CustomActions.Interfaces
{
    public interface IRegistryHelper
    {
        IRegistryKey OpenLocalMachineKey(string name);

        IRegistryKey OpenLocalMachineKeyRw(string name);

        IRegistryKey OpenCurrentUserKeyRw(string name);

        IRegistryKey CreateLocalMachineKey(string name);

        void DeleteLocalMachineKey(string name);

        void DeleteCurrentUserKey(string name);

        void EnsurePermissionsAreSet(IRegistryKey registryKey);
    }
}
