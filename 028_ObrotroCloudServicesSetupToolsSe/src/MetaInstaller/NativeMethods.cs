/*
 * Imports user32's SetForegroundWindow so managed code can bring a window forward by its handle.
 */
using System;
using System.Runtime.InteropServices;

namespace Obrotro.CloudServices.SetupTools.Setup.MetaInstaller
{
    internal static class NativeMethods
    {
        [DllImport("user32.dll")]
        public static extern int SetForegroundWindow(IntPtr hWnd);
    }
}
