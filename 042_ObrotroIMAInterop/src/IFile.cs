using System;

using Obrotro.IMA;

namespace Obrotro.IMA.Interop
{
    /// <summary>
    /// FILE IMA1.0 interface
    /// </summary>
    [SubSystemInterface(SubSystemId.File)]
    public interface IFile
    {
        #region Events

        /// <summary>
        /// Enumerate a files within a directory
        /// </summary>
        /// <param name="hostId">Host ID </param>
        /// <param name="fnc">File Name, can end with .exe or .dll with &lt;id&gt;. </param>
        /// <param name="filter">Filter to apply on the output. </param>
        /// <param name="files">A set of files \ sub folders detected</param>
        /// <returns>An IMA result providing status information. Success will have IsError = false. </returns>
        [EventHandler((UInt16)ImaEvents.IMA_EVENT_FILE_BROWSE_DIRECTORY, Routing = EventRouting.ByHostIdParam)]
        IMAResult BrowseDirectory(HostId hostId, String fnc, String filter, out ImaFileEnumInfo[] files);

        /// <summary>
        /// Like the other file calls, this is routed ParallelUnion. actualFnc reports the file name
        /// that was used, which need not equal fnc.
        /// </summary>
        [EventHandler((UInt16)ImaEvents.IMA_EVENT_FILE_GET_ICON, Routing=EventRouting.ByHostIdParam)]
        IMAResult FileGetIcon(HostId hostId, String fnc, Boolean getAllIcons, Int32 iconIndex, out String actualFnc, out ImaPNIconV1[] icons);

        /// <summary>
        /// SizeIs(5) points at parameter 5, sizes, so the icons bytes are sized from that array.
        /// </summary>
        [EventHandler((UInt16)ImaEvents.IMA_EVENT_FILE_GET_ICON3, Routing = EventRouting.ByHostIdParam)]
        [CustomEventMarshaller(typeof(ImaCustomMarshaller))]
        IMAResult FileGetIcon3(HostId hostId, String fnc, Boolean getAllIcons, Int32 iconIndex, Boolean useExtendedIcons, 
            out Int32[] sizes, [SizeIs(5)]out Byte[] icons);

        #endregion
    }
}
