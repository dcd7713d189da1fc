namespace Obrotro.CloudServices.SetupTools.Setup.MetaInstaller
{
    /// <summary>
    /// Represents an installable component.
    /// </summary>
    public sealed class InstallationManagerComponent
    {
        #region Construction

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="id">The component identifier, or package ID of the underlying WiX package</param>
        /// <param name="displayName">The display name</param>
        internal InstallationManagerComponent(string id, string displayName)
        {
            // Every other state stays at its default until the detect, plan and execute events
            // fill it in.
            Id = id;
            DisplayName = displayName;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the component identifier, or package ID of the underlying WiX package
        /// </summary>
        public string Id { get; private set; }

        /// <summary>
        /// Gets the display name
        /// </summary>
        public string DisplayName { get; private set; }

        /// <summary>
        /// Gets the currently installed state of the underlying WiX package
        /// </summary>
        public bool Installed { get; internal set; }

        /// <summary>
        /// Gets the value that indicates whether a newer version of the component is currently installed.
        /// </summary>
        public bool NewerVersionInstalled { get; internal set; }

        /// <summary>
        /// Gets the value that indicates whether the component is a prerequisite package.
        /// </summary>
        public bool Prerequisite { get; internal set; }

        /// <summary>
        /// Gets or sets the user selection state of the component
        /// </summary>
        public bool Selected { get; set; }

        /// <summary>
        /// Gets the status code
        /// </summary>
        public int Status { get; internal set; }

        /// <summary>
        /// Gets the status code produced during the rollback phase
        /// </summary>
        public int RollbackStatus { get; internal set; }

        /// <summary>
        /// Gets the execution state
        /// </summary>
        public InstallationManagerExecutionState ExecutionState { get; internal set; }

        /// <summary>
        /// Gets the log path
        /// </summary>
        public string LogPath { get; internal set; }

        /// <summary>
        /// Gets the rollback log path
        /// </summary>
        public string RollbackLogPath { get; internal set; }

        /// <summary>
        /// Gets the failure reason
        /// </summary>
        public string FailureReason { get; internal set; }
        #endregion
    }
}
