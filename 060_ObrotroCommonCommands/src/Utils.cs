namespace Obrotro.Common.Commands
{
    using System.Diagnostics.CodeAnalysis;

    /// <summary>
    /// This class contains all nouns defined in Common.
    /// </summary>
    public static class ObrotroNouns
    {
        /// <summary>
        /// Defines Common noun: CtxIcon
        /// </summary>
        public const string Icon = "CtxIcon";

        /// <summary>
        /// Defines Common noun: CtxProfileApplication
        /// </summary>
        public const string ProfileApplication = "CtxProfileApplication";

        /// <summary>
        /// Defines Common noun: CtxTraceSession
        /// </summary>
        public const string TraceSession = "CtxTraceSession";

        /// <summary>
        /// Defines Common noun: CtxTraceLog
        /// </summary>
        public const string TraceLog = "CtxTraceLog";

        /// <summary>
        /// Defines Common noun: CtxSystemInformation
        /// </summary>
        public const string SystemInformation = "CtxSystemInformation";

        /// <summary>
        /// Defines Common noun: CtxTraceProvider
        /// </summary>
        public const string TraceProvider = "CtxTraceProvider";

        /// <summary>
        /// Defines Common noun: CtxInformationPackage
        /// </summary>
        public const string InformationPackage = "CtxInformationPackage";

        /// <summary>
        /// Defines Common noun: CtxConfigurationLogReport
        /// </summary>
        public const string ConfigurationLogReport = "CtxConfigurationLogReport";
    }

    /// <summary>
    /// Defines Obrotro powershell cmdlets parameter sets.
    /// </summary>
    internal static class ObrotroParameterSets
    {
        /// <summary>
        /// Defines the cmdlet parameter set name ByServerName.
        /// </summary>
        public const string ByServerName = "ByServerName";

        /// <summary>
        /// Defines the cmdlet parameter set name BySession.
        /// </summary>
        public const string BySession = "BySession";

        /// <summary>
        /// Defines the cmdlet parameter set name ByTraceSession.
        /// </summary>
        public const string ByTraceSession = "ByTraceSession";

        /// <summary>
        /// Defines the cmdlet parameter set name ByFolderPath.
        /// </summary>
        public const string ByFolderPath = "ByFolderPath";

        /// <summary>
        /// Defines the cmdlet parameter set name ByConnectionString.
        /// </summary>
        public const string ByConnectionString = "ByConnectionString";

        /// <summary>
        /// Defines the cmdlet parameter set name ByFileName.
        /// </summary>
        public const string ByFileName = "ByFileName";

        /// <summary>
        /// Defines the cmdlet parameter set name ByContentLocation.
        /// </summary>
        public const string ByContentLocation = "ByContentLocation";

        /// <summary>
        /// Defines the cmdlet parameter set name ByProfileLocation.
        /// </summary>
        public const string ByProfileLocation = "ByProfileLocation";

        /// <summary>
        /// Defines the cmdlet parameter set name ByTypeDefault.
        /// </summary>
        public const string ByTypeDefault = "ByTypeDefault";

        /// <summary>
        /// Defines the cmdlet parameter set name ByObrotroProvided
        /// </summary>
        public const string ByObrotroProvided = "ByObrotroProvided";

        /// <summary>
        /// Defines the cmdlet parameter set name ByObject.
        /// </summary>
        public const string ByObject = "ByObject";

        /// <summary>
        /// Defines the cmdlet parameter set name ByInstance.
        /// </summary>
        public const string ByInstance = "ByInstance";

        /// <summary>
        /// Defines the cmdlet parameter set name ByProviderName.
        /// </summary>
        public const string ByProviderName = "ByProviderName";

        /// <summary>
        /// Defines the cmdlet parameter set name BySupportNumber.
        /// </summary>
        public const string BySupportNumber = "BySupportNumber";

        /// <summary>
        /// Defines the cmdlet parameter set name ByTraceProvider.
        /// </summary>
        public const string ByTraceProvider = "ByTraceProvider";
    }
}
