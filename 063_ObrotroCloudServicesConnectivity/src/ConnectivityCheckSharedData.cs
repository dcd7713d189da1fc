using System.Collections.Generic;
using Obrotro.CloudServices.SetupTools.UI;
using Obrotro.CloudServices.AgentFoundation.Common.Registry;

namespace Obrotro.CloudServices.ConnectivityCheck.Shared.UI
{
    /// <summary>
    /// Common shared connectivity check data members that can be specified, for example, if the "Command-line tool" and the
    /// "Graphics user interface" are one and the same executable.
    /// </summary>
    public class ConnectivityCheckSharedData
    {
        public bool CalledByUser { get; set; }

        public bool AsService { get; set; }

        /// <summary>
        /// Starts as an empty array rather than null, so readers can enumerate the results before
        /// any check has run.
        /// </summary>
        public IReadOnlyList<Pages.ResultItemViewModel> Results { get; set; } = new Pages.ResultItemViewModel[0];
        /// <summary>
        /// If this tool is being run in-process with another tool, the UI can be shared directly between them.
        /// Otherwise, leave this null and the tool will create its own window.
        /// The tool will implement its own user navigation and fulfil its own tasks!
        /// </summary>
        public IDialogHost DialogHost { get; set; }
        public bool IsStandalone { get; set; }
        /// <summary>
        /// Created up front so callers can fill in its settings without a null check.
        /// </summary>
        public SetupTools.SharedConnectivityData SharedConnectivityData { get; set; }= new SetupTools.SharedConnectivityData();
        public string CheckFailedErrorMessage { get; set; }
        public string DownloadUrl { get; set; }
        /// <summary>
        /// Address of the JSON allow list whose "Connector Common" host names the full check tries; read from the Helper
        /// settings section unless the host sets it.
        /// </summary>
        public string FqdnAllowlist { get; set; } = RegistryHelper.GetSetting<string>(SettingSection.Helper, "FqdnAllowlist", null);
        public string GalnozoServiceUrlFormat { get; set; }
        public ILogger Logger { get; set; }
    }
}
