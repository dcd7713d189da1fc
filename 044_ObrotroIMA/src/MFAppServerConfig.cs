namespace Obrotro.IMA
{
    /// <summary>
    /// This class represents a server configuration entry that is used in the application server table.
    /// </summary>
    public class MFAppServerConfig : ImaCustomData
    {
        /// <summary>
        /// Class constructor.
        /// </summary>
        public MFAppServerConfig()
        {
            // Empty strings, not null, match what the server table writes for each entry.
            InitialProgram = "";
            WorkingDirectory = "";
        }

        /// <summary>
        /// Server uid.
        /// </summary>
        public ulong ServerUid { get; set; }
        /// <summary>
        /// Initial program name.
        /// </summary>
        public string InitialProgram { get; set; }
        /// <summary>
        /// Working directory.
        /// </summary>
        public string WorkingDirectory { get; set; }
        /// <summary>
        /// Settings.
        /// </summary>
        public byte Settings { get; set; }
    }

    /// <summary>
    /// This class represents ICA file parameter for an Application.
    /// </summary>
    public class MFAppIcaFile : ImaCustomData
    {
        /// <summary>
        /// True means the width and height below are used as absolute values.
        /// </summary>
        public bool AbsoluteWindowSize { get; set; }
        public uint WindowWidth { get; set; }
        public uint WindowHeight { get; set; }
        public byte WindowPercent { get; set; }
        public byte ColorDepth { get; set; }
        public byte EncryptionLevel { get; set; }
        public byte AudioLevel { get; set; }
        public bool UseSeamless { get; set; }
        public bool UseCompression { get; set; }
        public bool UseSsl { get; set; }
        /// <summary>
        /// Server name and port taken from the ICA file.
        /// </summary>
        public string HttpServerName { get; set; }
        public ushort HttpServerPort { get; set; }
    }
}
