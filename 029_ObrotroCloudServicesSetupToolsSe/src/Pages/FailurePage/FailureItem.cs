/*
 * An immutable row for the failure page that describes one installer component. It copies the
 * component's name, install and rollback status codes, and log paths once, at construction. From
 * those codes it works out error flags and display texts. The two log commands are passed in, so
 * every row shares the page's command instances.
 */
using Obrotro.CloudServices.SetupTools.Setup.MetaInstaller;
using Obrotro.CloudServices.SetupTools.Setup.UI.Properties;
using System.Windows.Input;

namespace Obrotro.CloudServices.SetupTools.Setup.UI.Pages.FailurePage
{
    public sealed class FailureItem
    {
        public FailureItem(InstallationManagerComponent component, ICommand showLogCommand, ICommand showRollbackLogCommand)
        {
            // These are copied once. Later changes to the component's properties are not reflected
            // in this row.
            DisplayName = component.DisplayName;
            Status = component.Status;
            RollbackStatus = component.RollbackStatus;
            LogPath = component.LogPath;
            RollbackLogPath = component.RollbackLogPath;

            // Any nonzero Status counts as an error. The component's own FailureReason is shown
            // when present; only a null or empty reason falls back to a generic message built from
            // the status code.
            if (Status != 0)
            {
                HasError = true;
                ErrorText = string.IsNullOrEmpty(component.FailureReason) ? Resources.FailurePage_InstallationFailed(Status) : component.FailureReason;
            }

            // Rollback text always comes from the code, so RollbackStatus -1 produces the
            // RollbackFailed(-1) message. FailureReason is never consulted for rollback.
            if (RollbackStatus != 0)
            {
                HasRollbackError = true;
                RollbackErrorText = Resources.FailurePage_RollbackFailed(RollbackStatus);
            }

            ShowLogCommand = showLogCommand;
            ShowRollbackLogCommand = showRollbackLogCommand;
        }

        public string DisplayName { get; }

        public int Status { get; }

        public int RollbackStatus { get; }

        public string LogPath { get; }

        public string RollbackLogPath { get; }

        public bool HasError { get; }

        public string ErrorText { get; }

        public bool HasRollbackError { get; }

        public string RollbackErrorText { get; }

        public ICommand ShowLogCommand { get; }

        public ICommand ShowRollbackLogCommand { get; }
    }
}
