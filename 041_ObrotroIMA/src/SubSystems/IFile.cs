namespace Obrotro.IMA.SubSystems
{
    [SubSystemInterface(SubSystemId.File)]
    public interface IFile
    {
        [EventHandler(0x0002, Routing = EventRouting.Explicit)]
        IMAResult BrowseDirectory(HostId hostId, string fnc, string filter, out ImaFileEnumInfo[] files);

        [EventHandler(0x0001, Routing = EventRouting.Explicit)]
        IMAResult FileGetIcon
        (
            HostId hostId,
            string fnc,						// Resource name of file/folder, from which the icons are to be extracted
            bool getAllIcons,				// If set to true, all the icons will be retrieved
            int iconIndex,					// Requested icon index (ignored if <getAllIcons> is true)
            out string actualFnc,           // [out] Resource name associated with the icon
            out ImaPNIconV1[] icons         // [out] Array of ImaPNIconV1 objects
        );

		/// <summary>
		/// icons is sized by parameter 5, which is sizes. Each entry in sizes gives the length of
		/// one icon within the byte array.
		/// </summary>
		[CustomEventMarshaller(typeof(ImaCustomMarshaller))]
        [EventHandler(0x0007, Routing = EventRouting.Explicit)]
        IMAResult FileGetIcon3
	        (HostId hostId,
	         string fnc,						// Resource name of file/folder, from which the icons are to be extracted
	         bool   getAllIcons,				// If set to true, all the icons will be retrieved
	         int    iconIndex,					// Requested icon index (ignored if <getAllIcons> is true)
	         bool   useExtendedIcons,			// If set to true, extended icons will also be enumerated
	         out int[]  sizes,					// Array of sizes
	         [SizeIs(5)] out byte[] icons       // Byte array of icons
	        );
    }
}
