namespace Obrotro.XenApp.Commands
{
    /// <summary>
    /// Contains string constants that map to Parameter Set Names.
    /// </summary>
    public static class ObrotroParameterSets
    {
        /// <summary>
        /// Singular entities        
        /// </summary>
        public const string Name = "ByName";
        /// <summary>
        /// Selects a target by passing an object instead of by name.
        /// </summary>
        public const string Object = "ByObject";
        /// <summary>
        /// Used for entities like processes where more than one item may have the same name but different
        /// PID.
        /// </summary>
        public const string Instance = "ByInstance";
        /// <summary>
        /// This and the names below each select targets by one kind of key. The string values must
        /// stay the same, because parameter sets are matched by name.
        /// </summary>
        public const string AccountAuthority = "ByAccountAuthority";
        public const string FolderPath = "ByFolderPath";
        public const string FileType = "ByFileType";
        public const string Account = "ByAccount";
        public const string LoadEvaluator = "ByLoadEvaluator";
        /// <summary>
        /// Application only, for setting icon from disk.
        /// </summary>
        public const string FileName = "ByFileName";
        /// <summary>
        /// Content, program and profile locations each get a separate set so their parameters
        /// cannot be combined.
        /// </summary>
        public const string ContentLocation = "ByContentLocation";
        public const string ProgramLocation = "ByProgramLocation";
        public const string ProfileLocation = "ByProfileLocation";
        /// <summary>
        /// Default for objects that have additional parameters with confilicting names
        /// </summary>
        public const string TypeDefault = "ByTypeDefault";
        /// <summary>
        /// Selects targets by server name.
        /// </summary>
        public const string ServerName = "ByServerName";
        public const string ApplicationName = "ByApplicationName";
        /// <summary>
        /// Application only
        /// </summary>
        public const string SessionId = "BySessionId";
        /// <summary>
        /// Selects targets by zone name.
        /// </summary>
        public const string ZoneName = "ByZoneName";
        /// <summary>
        /// Selects the administrator who is running the command.
        /// </summary>
        public const string CurrentAdmin = "ByCurrentAdmin";
        /// <summary>
        /// Server and Application Loadevaluator only
        /// </summary>
        public const string Streaming = "ByStreaming";
        /// <summary>
        /// Selects targets by printer driver.
        /// </summary>
        public const string PrinterDriver = "ByPrinterDriver";
        /// <summary>
        /// Set of servers in work group.
        /// </summary>
        public const string WorkerGroupName = "ByWorkerGroupName";
        /// <summary>
        /// Zone in farm
        /// </summary>
        public const string Farm = "ByFarm";
    }
}
