/*
 * Supplies IRegistryKey roots by wrapping Microsoft.Win32 base keys in RegistryKeyWrap, so callers
 * can swap in a fake IRegistry for tests.
 */
using Microsoft.Win32;

namespace Obrotro.CloudServices.AgentFoundation.Common.Registry
{
    /// <summary>
    /// Wraps the functionality from Registry allowing unit testing of classes
    /// that use Registry.
    /// </summary>
    public sealed class RegistryWrap : IRegistry
    {
        /// <summary>
        /// RegistryKey.OpenBaseKey opens a new handle for the hive and view on each call; the
        /// result is wrapped without a null check.
        /// </summary>
        public IRegistryKey OpenBaseKey(RegistryHive hive, RegistryView view)
        {
            return new RegistryKeyWrap(RegistryKey.OpenBaseKey(hive, view));
        }

        /// <inheritdoc />
        public IRegistryKey LocalMachine
        {
            // Always asks for the 64-bit view, so a 32-bit process on a 64-bit OS reads the same
            // HKLM keys as a 64-bit one instead of the redirected WOW6432Node branch; each access
            // returns a new wrapper to dispose.
            get { return OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64); }
        }

        /// <inheritdoc />
        public IRegistryKey ClassesRoot
        {
            get
            {
                // Unlike LocalMachine, this root and the ones below come from the static Registry
                // fields, which use the default view for the process bitness.
                var classesRoot = Microsoft.Win32.Registry.ClassesRoot;

                if (classesRoot != null)
                {
                    return new RegistryKeyWrap(classesRoot);
                }

                return null;
            }
        }

        /// <inheritdoc />
        public IRegistryKey CurrentConfig
        {
            get
            {
                var currentConfig = Microsoft.Win32.Registry.CurrentConfig;

                if (currentConfig != null)
                {
                    return new RegistryKeyWrap(currentConfig);
                }

                return null;
            }
        }

        /// <inheritdoc />
        public IRegistryKey CurrentUser
        {
            get
            {
                var currentUser = Microsoft.Win32.Registry.CurrentUser;
                if (currentUser != null)
                {
                    return new RegistryKeyWrap(currentUser);
                }

                return null;
            }
        }

        /// <inheritdoc />
        public IRegistryKey Users
        {
            get
            {
                var users = Microsoft.Win32.Registry.Users;
                if (users != null)
                {
                    return new RegistryKeyWrap(users);
                }

                return null;
            }
        }
    }
}
