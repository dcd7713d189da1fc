using System;
using System.Reflection;
using System.Runtime.InteropServices;

namespace Obrotro.CloudServices.Security.CCAuth.Interop
{
    /// <summary>
    /// Loads the native SDK library "sdk_impl_&lt;platform&gt;" (e.g. sdk_impl_linux_arm64) from the application folder or
    /// the system search path and binds its exports to delegates. Where the library is absent, the exports come from
    /// the managed stand-in for it (stubs/Obrotro.Stubs.CCAuth).
    /// </summary>
    internal sealed class NativeLibraryLoader
    {
        private readonly IntPtr _library;

        public NativeLibraryLoader(NativeLibrary library)
        {
            LibraryName = GetLibraryName();
            System.Runtime.InteropServices.NativeLibrary.TryLoad(LibraryName, typeof(NativeLibraryLoader).Assembly, null, out _library);
        }

        public string LibraryName { get; }

        /// <summary>
        /// Binds the export <paramref name="name"/> to a delegate of type <typeparamref name="T"/>; a missing export
        /// throws EntryPointNotFoundException.
        /// </summary>
        public void Load<T>(string name, out T function) where T : Delegate
        {
            var address = _library != IntPtr.Zero
                ? System.Runtime.InteropServices.NativeLibrary.GetExport(_library, name)
                : Obrotro.Stubs.CCAuth.SdkImpl.GetExport(name);
            function = Marshal.GetDelegateForFunctionPointer<T>(address);
        }

        private static string GetLibraryName()
        {
            var platform = OperatingSystem.IsWindows() ? "win" : OperatingSystem.IsMacOS() ? "osx" : "linux";
            return $"sdk_impl_{platform}_{RuntimeInformation.ProcessArchitecture.ToString().ToLowerInvariant()}";
        }
    }
}
