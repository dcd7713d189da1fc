using System.Collections.Generic;

namespace Obrotro.CloudServices.Security.CCAuth.Interop
{
    /// <summary>
    /// One <see cref="NativeMethods"/> per library flavour for the process: the library is loaded and globally
    /// initialized on first use.
    /// </summary>
    internal static class NativeMethodsFactory
    {
        private static readonly Dictionary<NativeLibrary, NativeMethods> Loaded = new Dictionary<NativeLibrary, NativeMethods>();

        public static NativeMethods GetNativeMethods(NativeLibrary library)
        {
            lock (Loaded)
            {
                if (!Loaded.TryGetValue(library, out var nativeMethods))
                {
                    nativeMethods = new NativeMethods(library, new NativeLibraryLoader(library));
                    ExceptionHelper.EnsureIsSuccessCode(nativeMethods.InitializeLibrary(), "Could not initialize the native library.");
                    Loaded.Add(library, nativeMethods);
                }

                return nativeMethods;
            }
        }
    }
}
