/*
 * Interop copies of BITS structures, packed at 4 bytes; TypeIdentifier marks them equivalent to
 * embedded COM types of the same name.
 */
using System.Runtime.InteropServices;

namespace BITSReference1_5
{
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    [TypeIdentifier("EA9319EA-C628-480F-8331-768FAC397E4E", "BITSReference1_5._BG_JOB_TIMES")]
    public struct _BG_JOB_TIMES
    {
        public _FILETIME CreationTime;
        public _FILETIME ModificationTime;
        public _FILETIME TransferCompletionTime;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    [TypeIdentifier("EA9319EA-C628-480F-8331-768FAC397E4E", "BITSReference1_5._FILETIME")]
    public struct _FILETIME
    {
        /// <summary>
        /// Low half; the full tick count is the high half shifted left 32 bits, plus this low half.
        /// </summary>
        public uint dwLowDateTime;
        public uint dwHighDateTime;
    }
}
