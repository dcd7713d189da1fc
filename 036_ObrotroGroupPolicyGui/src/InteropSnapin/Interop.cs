/*
 * Declares managed views of native group policy and console types for calling them through COM:
 * enums whose values mirror native constants, the console's IComponentData and the editor's
 * IGPEInformation interfaces, and a Win32 import that reads an integer from an INI file. Both
 * interfaces are ComImport with an IUnknown layout, so each member maps to a vtable slot by its
 * order of declaration.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace Obrotro.GroupPolicy.Gui.InteropSnapin
{
    /// <summary>The section of a group policy object (GPO_SECTION_*).</summary>
    public enum GpoSection
    {
        /// <summary>
        /// The numbers must equal the native constants, because the enum crosses the COM boundary
        /// as a plain int in GetDSPath and GetFileSysPath.
        /// </summary>
        Root = 0,
        User = 1,
        Machine = 2
    }

    /// <summary>The kind of a group policy object (GROUP_POLICY_OBJECT_TYPE).</summary>
    public enum GpoType
    {
        Local = 0,
        Remote = 1,
        ActiveDirectory = 2,
        LocalUser = 3,
        LocalGroup = 4
    }

    /// <summary>Where a group policy object is linked (GROUP_POLICY_HINT_TYPE).</summary>
    public enum GroupPolicyHintType
    {
        Unknown = 0,
        Machine = 1,
        Site = 2,
        Domain = 3,
        OrganizationalUnit = 4
    }

    /// <summary>The console notifications a snap-in handles.</summary>
    public enum MMCN : uint
    {
        MMCN_EXPAND = 0x800B
    }

    /// <summary>
    /// Success codes to compare with the ints that PreserveSig methods return; any non-negative
    /// HRESULT counts as success.
    /// </summary>
    public enum HResult
    {
        S_OK = 0,
        S_FALSE = 1
    }

    /// <summary>The console's IComponentData interface, implemented by a (here: extension-only) snap-in.</summary>
    [ComImport]
    [Guid("955AB28A-5218-11D0-A985-00C04FD8D565")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IComponentData
    {
        void Initialize([MarshalAs(UnmanagedType.IUnknown)] object lpConsole);

        /// <summary>
        /// PreserveSig returns the HRESULT as the int result rather than turning a failure code
        /// into an exception.
        /// </summary>
        [PreserveSig]
        int CreateComponent([MarshalAs(UnmanagedType.IUnknown)] out object ppComponent);

        [PreserveSig]
        int Notify(IDataObject lpDataObject, uint aevent, IntPtr arg, IntPtr param);

        void Destroy();

        IDataObject QueryDataObject(int cookie, uint type);

        void GetDisplayInfo(ref object ResultDataItem);

        [PreserveSig]
        int CompareObjects(IDataObject lpDataObjectA, IDataObject lpDataObjectB);
    }

    /// <summary>The group policy editor's IGPEInformation interface, read from a GPEdit node's data object.</summary>
    [ComImport]
    [Guid("8FC0B735-A0E1-11D1-A7D3-0000F87571E3")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IGPEInformation
    {
        /// <summary>
        /// The caller allocates a buffer of cchMaxLength characters and passes its address; the
        /// method writes the name into it.
        /// </summary>
        [PreserveSig]
        int GetName(IntPtr pszName, int cchMaxLength);

        [PreserveSig]
        int GetDisplayName(IntPtr pszName, int cchMaxLength);

        [PreserveSig]
        int GetRegistryKey(int dwSection, out IntPtr hKey);

        [PreserveSig]
        int GetDSPath(GpoSection dwSection, IntPtr pszPath, int cchMaxPath);

        [PreserveSig]
        int GetFileSysPath(GpoSection dwSection, IntPtr pszPath, int cchMaxPath);

        int GetOptions();

        /// <summary>
        /// The new modifier hides object.GetType, whose name this COM method shares; calls made
        /// through an IGPEInformation reference reach the COM method.
        /// </summary>
        new GpoType GetType();

        GroupPolicyHintType GetHint();

        void PolicyChanged([MarshalAs(UnmanagedType.Bool)] bool bMachine, [MarshalAs(UnmanagedType.Bool)] bool bAdd, IntPtr pGuidExtension, IntPtr pGuidSnapin);
    }

    internal static class NativeMethods
    {
        /// <summary>
        /// CharSet.Unicode matches the W entry point, so strings are marshalled as UTF-16; the call
        /// returns nDefault when the key or file is absent.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        internal static extern uint GetPrivateProfileIntW(string lpAppName, string lpKeyName, int nDefault, string lpFileName);
    }
}
