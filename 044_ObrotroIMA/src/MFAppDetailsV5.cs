using System;

namespace Obrotro.IMA
{
    /// <summary>
    /// This class represents the details of a published application.
    /// </summary>
    public class MFAppDetailsV5 : ImaCustomData
    {
        public string BrowserName { get; set; }
        public uint DataVersion { get; set; }
        [ReadOnly]
        public uint SequenceNumber { get; set; }
        public ulong CommonAppFolder { get; set; }
        public string DefaultInitialProgram { get; set; }
        public string DefaultWorkDirectory { get; set; }
        public MFAppDetailsUserTable UserTable { get; set; }
        public MFAppDetailsServerTable ServerTable { get; set; }
        public string FriendlyName { get; set; }
        public string Folder { get; set; }
        public string Description { get; set; }
        public ImaPNIconV1 PNIcon { get; set; }
        public uint PNAttributes { get; set; }
        public uint MFAttributes { get; set; }
        public uint DefaultWindowWidth { get; set; }
        public uint DefaultWindowHeight { get; set; }
        public byte DefaultWindowColor { get; set; }
        public byte DefaultWindowType { get; set; }
        public byte DefaultWindowScale { get; set; }
        public byte DefaultSoundType { get; set; }
        public byte DefaultVideoType { get; set; }
        public byte DefaultEncryptionLevel { get; set; }
        public byte DesktopIntegrate { get; set; }
        public uint PublishingSettings { get; set; }
        public bool IsImsApp { get; set; }
        public ulong ImsAppUid { get; set; }
        public byte QosPriorityLevel { get; set; }
        public uint QosMemoryLimit { get; set; }
        public uint MaxAppInstanceLimit { get; set; }
        public bool IsMultipleInstance { get; set; }
        public string StartMenuLocation { get; set; }
        public bool RootStartMenuLocationInProgramsFolder { get; set; }
        public bool EnableSslConnections { get; set; }
        public bool AsyncPrint { get; set; }
        public bool EnableRemoteAccess { get; set; }
        public ulong AieUid { get; set; }
        public ulong AieInstalledAppUid { get; set; }
        public byte AccessSettings { get; set; }
        public string[] AccessConditions { get; set; }

        /// <summary>
        /// Called at the end of UnMarshal; marks streamed applications in the publishing settings.
        /// </summary>
        public override void PostUnmarshalStep()
        {
            if (IsImsApp)
            {
                // Sets the top-range flag bit for streamed applications; the bit is never cleared
                // here, so calling this twice is harmless.
                PublishingSettings |= 0x10000000;
            }
        }

        /// <summary>
        /// Assign defaults.
        /// </summary>
        public void SetDefaults()
        {
            // Access.
            AccessConditions = new string[0];
            // The default access setting is 3, with an empty condition list.
            AccessSettings = 3;
            EnableRemoteAccess = false;
            EnableSslConnections = false;

            // Streaming and installation.
            AieInstalledAppUid = 0;
            AieUid = 0;
            IsImsApp = false;
            ImsAppUid = 0;

            // Instances and printing.
            AsyncPrint = false;
            IsMultipleInstance = true;
            // UInt32.MaxValue stands for no instance limit.
            MaxAppInstanceLimit = UInt32.MaxValue;

            // Names and locations.
            RootStartMenuLocationInProgramsFolder = true;
            // Strings start as empty, not null, so they can be written directly.
            BrowserName = "";
            CommonAppFolder = 0;
            DataVersion = 0;
            DefaultInitialProgram = "";
            DefaultWorkDirectory = "";
            Description = "";
            Folder = "";
            FriendlyName = "";
            StartMenuLocation = "";

            // Window, sound and encryption.
            DefaultEncryptionLevel = 1;
            DefaultSoundType = 1;
            DefaultVideoType = 0;
            DefaultWindowColor = 1;
            // The default window is 640 by 480.
            DefaultWindowHeight = 480;
            DefaultWindowScale = 1;
            DefaultWindowType = 1;
            DefaultWindowWidth = 640;
            DesktopIntegrate = 1;

            // Attributes and quality of service.
            MFAttributes = 0;
            PNAttributes = 0;
            // A fresh empty icon object so the nested data is never null.
            PNIcon = new ImaPNIconV1();
            PublishingSettings = 0;
            QosMemoryLimit = 0;
            QosPriorityLevel = 1;
            SequenceNumber = 0;

            // Tables.
            ServerTable = new MFAppDetailsServerTable();
            // Setting Servers to an empty array also sets ServerArray to empty; the next line sets
            // it again.
            ServerTable.Servers = new MFAppServerConfig[0];
            ServerTable.ServerArray = new ulong[0];
            UserTable = new MFAppDetailsUserTable();
            // An empty user list, so the table marshals a count of 0.
            UserTable.Users = new string[0];
        }
    }

    /// <summary>
    /// This class represents an <see cref="MFAppDetailsV5">MFAppDetailsV5</see> 
    /// object that is appended with an <see cref="ulong">ulong</see> object.
    /// </summary>
    public class MFAppDetailsV5AndUid : ImaCustomData
    {
        /// <summary>
        /// Define Application Details.
        /// </summary>
        public MFAppDetailsV5 App5 { get; set; }
        /// <summary>
        /// Define Application UID.
        /// </summary>
        public ulong AppUid { get; set; }
    }

    /// <summary>
    /// This class represent a picture network icon data structure.
    /// </summary>
    public class MFAppDetailsV6 : ImaCustomData
    {
        /// <summary>
        /// Define V5.
        /// </summary>
        public MFAppDetailsV5 App5 { get; set; }
        /// <summary>
        /// Define Icon File.
        /// </summary>
        public byte[] IconFile { get; set; }

        /// <summary>
        /// Assign defaults.
        /// </summary>
        public void SetDefaults()
        {
            // Replaces any existing App5 with a fresh instance filled with defaults.
            App5 = new MFAppDetailsV5();
            App5.SetDefaults();
            // An empty icon, not null.
            IconFile = new byte[0];
        }
    }

    /// <summary>
    /// This class represents an <see cref="MFAppDetailsV6">MFAppDetailsV6</see> 
    /// object that is appended with an <see cref="ulong">ulong</see> object.
    /// </summary>
    public class MFAppDetailsV6AndUid : ImaCustomData
    {
        /// <summary>
        /// Instance of Application Details.
        /// </summary>
        public MFAppDetailsV6 App6 { get; set; }
        /// <summary>
        /// Define Application UID.
        /// </summary>
        public ulong AppUid { get; set; }
    }
}
