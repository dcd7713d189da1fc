/*
 * Application-publishing records for the marshalling layer, plus the logic that turns a stored
 * protocol string into protocol codes. ImaPNIconV1 hand-writes a fixed-size icon, while the other
 * classes rely on ImaCustomData writing their public properties in turn. SetDefaults gives an app
 * record non-null values before it is populated. ParseAppProtocols reads AppProtocolType,
 * ApplicationId, PublishingSettings and PNAttributes to choose the protocol list.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Obrotro.IMA
{
    /// <summary>
    /// Fixed layout with no length prefix: 128 mask bytes, then 512 data bytes, 640 in all. The
    /// constructor sizes both arrays to match, so a new instance marshals as zero bytes.
    /// </summary>
    public class ImaPNIconV1 : ICustomMarshalledType
    {
        public const int PNIconV1MaskSize = 128;
        public const int PNIconV1DataSize = 512;

        public ImaPNIconV1()
        {
            Mask = new byte[PNIconV1MaskSize];
            Data = new byte[PNIconV1DataSize];
        }

        public byte[] Mask { get; set; }
        public byte[] Data { get;  set; }

        public void Marshal(MessageWriter writer)
        {
            if (writer == null)
                throw new ArgumentNullException("writer");
            // Exactly the constant counts are written from offset 0, so any replacement arrays
            // must hold at least 128 and 512 bytes.
            writer.Write(Mask, 0, PNIconV1MaskSize);
            writer.Write(Data, 0, PNIconV1DataSize);
        }

        public void UnMarshal(MessageReader reader)
        {
            if (reader == null)
                throw new ArgumentNullException("reader");
            // Reads back in the same mask-then-data order that Marshal uses and assigns the arrays
            // that ReadByteArray returns.
            Mask = reader.ReadByteArray(PNIconV1MaskSize);
            Data = reader.ReadByteArray(PNIconV1DataSize);
        }
    }



    /// <summary>
    /// There is no constructor, so a new instance has null strings, arrays and PNIcon until
    /// SetDefaults runs or it is unmarshalled.
    /// </summary>
    public class ImaCommonAppDetails : ImaCustomData
    {
        public UInt64 CommonAppUid { get; set; }
        public UInt64 ApplicationId { get; set; }
        public Boolean EnableRemoteAccess { get; set; }
        public UInt64 CommonAppFolder { get; set; }
        public String BrowserName { get; set; }
        public String FriendlyName { get; set; }
        public String Description { get; set; }
        public ImaPNIconV1 PNIcon { get; set; }
        public uint PNAttributes { get; set; }
        public uint PublishingSettings { get; set; }
        public String StartMenuLocation { get; set; }
        public bool RootStartMenuLocationInProgramsFolder { get; set; }
        public String AppProtocolType { get; set; }  // String of ints inside
        public String[] Users { get; set; }
        public String Folder { get; set; }
        public String ContentPath { get; set; }
        public byte DesktopIntegrate { get; set; }
        public byte AccessSettings { get; set; }
        public String[] AccessConditions { get; set; }

        /// <summary>
        /// Gives all 19 properties a non-null value: empty strings, empty arrays, a fresh zeroed
        /// icon and zero numbers. The one exception is AccessSettings, which defaults to 3.
        /// </summary>
        public void SetDefaults()
        {
            CommonAppUid = 0;
            ApplicationId = 0;
            EnableRemoteAccess = false;
            CommonAppFolder = 0;
            BrowserName = "";
            FriendlyName = "";
            Description = "";
            PNIcon = new ImaPNIconV1();
            PNAttributes = 0;
            PublishingSettings = 0;
            StartMenuLocation = "";
            RootStartMenuLocationInProgramsFolder = false;
            AppProtocolType = "";
            Users = new string[0];
            Folder = "";
            ContentPath = "";
            DesktopIntegrate = 0;
            AccessConditions = new string[0];
            AccessSettings = 3;
        }


        // Given an IMA app type, figure out what protocol is used
        private static ProtocolTypes IMAAppTypetoProtocolType(uint IMAAppType)
        {
            // Values other than 1, 2 and 4, including 3, map to ProtocolTypes.None.
            if (IMAAppType == 1) // Installed app - could be ica, rdp, other
                return ProtocolTypes.AppTypeInstalledIca;
            else if (IMAAppType == 2) // Streamed app to desktop
                return ProtocolTypes.AppTypeStreamedToDesktop;
            else if (IMAAppType == 4) // Streamed app to client
                return ProtocolTypes.AppTypeStreamedIca;
            else
                return ProtocolTypes.None;
        }

        /// <summary>
        /// An installed app, meaning no protocol string or one whose first entry is 1, yields
        /// exactly one code chosen from the app's type and flags, and any later entries are
        /// ignored. Otherwise every entry is mapped in order, so the result has as many codes as
        /// the string has entries.
        /// </summary>
        public static UInt32[] ParseAppProtocols(ImaCommonAppDetails imaApp)
        {
            UInt32[] iAppProtocols = null;
            if (!String.IsNullOrEmpty(imaApp.AppProtocolType))
            {
                // Each delimited token goes through Convert.ToUInt32 with the invariant culture. A
                // non-numeric or empty token throws FormatException, and a negative or too-large
                // one throws OverflowException.
                iAppProtocols = imaApp.AppProtocolType.Split(ImaUtil.ProtocolDelimiters).Select(prot => Convert.ToUInt32(prot, CultureInfo.InvariantCulture)).ToArray();
            }

            List<uint> protocols = new List<uint>();
            // Installed or new apps
            if (iAppProtocols == null || // legacy app: INSTALLED
                iAppProtocols.Length == 0 ||
                iAppProtocols[0] == 1) // app: INSTALLED
            {
                // Check for custom ica or rdp (or maybe other in future)
                uint appType = ImaUtil.GetTypeFromUid(imaApp.ApplicationId);
                // First match wins: the custom-ICA type gives 1 and the RDP type gives 64 before
                // either flag is checked. Otherwise, PublishingSettings 0x10000000 together with
                // PNAttributes 0x10 gives 8, not 2.
                if (appType == 400) // CUSTOMICA
                {
                    protocols.Add(1);
                }
                else if (appType == 354) // RDPAPP
                {
                    protocols.Add(64);
                }
                else if ((imaApp.PublishingSettings & 0x10000000) != 0)
                {
                    protocols.Add(8);
                }
                else if ((imaApp.PNAttributes & 0x10) != 0)
                {
                    protocols.Add(2);
                }
                else // native installed app: INSTALLED
                {
                    protocols.Add(4);
                }
            }
            else
            {
                // Example: entries 4 then 1 with the 0x10000000 bit set give the cast of
                // AppTypeStreamedIca followed by 8. With the bit clear, the second entry becomes
                // the cast of AppTypeInstalledIca.
                foreach (UInt32 appProtocol in iAppProtocols)
                {
                    // convert new web app type
                    if (appProtocol == 1 &&
                        (imaApp.PublishingSettings & 0x10000000) != 0)
                        protocols.Add(8);
                    else
                        protocols.Add((uint)IMAAppTypetoProtocolType(appProtocol));
                }
            }
            return protocols.ToArray();
        }
    }

    /// <summary>
    /// The constructor builds App without calling its SetDefaults, so App's strings and arrays stay
    /// null and IconFile is null. SetDefaults replaces App with a defaulted one and sets IconFile
    /// to an empty array.
    /// </summary>
    public class ImaCommonAppDetailsV1 : ImaCustomData
    {
        public ImaCommonAppDetailsV1()
        {
            App = new ImaCommonAppDetails();
        }

        public ImaCommonAppDetails App { get; set; }
        public Byte[] IconFile { get; set; }

        public void SetDefaults()
        {
            App = new ImaCommonAppDetails();
            App.SetDefaults();
            IconFile = new byte[0];
        }
    }

    public class ImaFileType : ImaCustomData
    {
        public UInt64 FileTypeUid { get; set; }
        public String Name { get; set; }
        public String Description { get; set; }
        public String[] Extensions { get; set; }
    }

    public class ImaFileTypeFull : ImaCustomData
    {
        public String Name { get; set; }
        public String Description { get; set; }
        public String[] Extensions { get; set; }
        public String[] MimeTypes { get; set; }
        public String[] Executables { get; set; }
    }

    public class FileTypeApplication : ImaCustomData
    {
        public UInt64 AppUid { get; set; }
        public String AppName { get; set; }
    }

    public class ApplicationSearchHit : ImaCustomData
    {
        public UInt64 ApplicationUid { get; set; }
        public String ApplicationName { get; set; }
        public byte EncryptionLevel { get; set; }
        public byte SearchType { get; set; }
        public ImaPNIconV1 PNIcon { get; set; }
        public String CmcFolder { get; set; }
    }


    public class RebootSettings : ImaCustomData
    {
        public UInt64 Uid { get; set; }
        public Boolean Supported { get; set; }
        public Boolean RebootOn { get; set; }
        public UInt32 RebootFreq { get; set; }
        public Int32 UtcOffset { get; set; }
        public UInt64 ImaTicks { get; set; }
    }

    public class LoggingConfiguration : ImaCustomData
    {
        public bool EnableLogging { get; set; }
        public bool AllowChangesWhenDisconnected { get; set; }
        public bool AskForCredentialsOnClearLog { get; set; }
        public UInt32 DatabaseType { get; set; }
        public UInt32 AuthenticationMode { get; set; }
        public String User { get; set; }
        /// <summary>
        /// Marked WriteOnly: the non-serving path writes Password but never reads it back, and the
        /// serving side reads it but never writes it in a reply.
        /// </summary>
        [WriteOnly]
        public String Password { get; set; }
        public String ConnectString { get; set; } // multiszInfo
    }
}
