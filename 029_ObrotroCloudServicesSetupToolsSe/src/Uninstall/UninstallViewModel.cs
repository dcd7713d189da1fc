/*
 * Dialog view model that runs an uninstall through InstallationManager in three awaited steps:
 * initialize, plan and apply. The public constructor sets the title, header and icon from the
 * bundle display name, disables cancel and starts the uninstall at once without awaiting it.
 * RunSilent instead uses a bare private instance and returns the task. A failure is traced and
 * stored in Exception; in silent mode it is rethrown, and otherwise the dialog still marks itself
 * complete and closes. Until then, NotifyViewClosing blocks the view from closing.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Obrotro.CloudServices.SetupTools.Setup.UI.Properties;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using Obrotro.CloudServices.SetupTools.UI;
using Obrotro.Presentation.Input;
using Obrotro.CloudServices.SetupTools.Setup.MetaInstaller;
using Obrotro.CloudServices.SetupTools.UI.Images;
using Obrotro.CloudServices.SetupTools.Setup.UI;
using Obrotro.CloudServices.SetupTools.Setup.UI.Uninstall;

namespace Obrotro.CloudServices.SetupTools.Setup.UI.Uninstall
{
    public sealed class UninstallViewModel : DialogViewModel
    {
        public UninstallViewModel(UninstallViewModelSetup setup)
        {
            Title = Resources.TitleFull(
                setup.InstallationManager.BootstrapperApplicationData.Properties.DisplayName);
            HeaderTitle = Resources.Uninstall_HeaderTitle(setup.InstallationManager.BootstrapperApplicationData.Properties.DisplayName);
            HeaderSubtitle =
                Properties.Resources.Uninstall_HeaderSubtitle;
            IconId = ImageId.Publish;
            CloseCommand = new SimpleCommand(InvokeCloseAction);
            // Cancel stays unavailable for the whole run, and closing is held back until
            // completion as well.
            CancelCommandInternal.CanExecute = false;
            // The async void wrapper is not awaited, so the constructor returns while the
            // uninstall keeps running.
            Uninstall(setup.InstallationManager, setup.WindowHandle);
        }

        public static Task RunSilent(InstallationManager installationManager)
        {
            // The private constructor skips the title, the commands and the automatic start, so
            // only UninstallCore runs here.
            var uninstallViewModel = new UninstallViewModel();
            // IntPtr.Zero gives ApplyAsync no parent window, and silent=true makes a failure
            // surface through the returned task.
            return uninstallViewModel.UninstallCore(installationManager, IntPtr.Zero, true);
        }

        public string Title { get; }

        public Enum IconId { get; }

        public ICommand CloseCommand { get; }

        public Exception Exception { get; private set; }

        public override void NotifyViewClosing(CancelEventArgs e)
        {
            // Any attempt to close the view is cancelled until UninstallCore has set IsCompleted.
            if (!IsCompleted)
            {
                e.Cancel = true;
            }
        }

        private UninstallViewModel()
        {
        }

        private async void Uninstall(InstallationManager installationManager, IntPtr windowHandle)
        {
            await UninstallCore(installationManager, windowHandle, false);
        }

        private async Task UninstallCore(InstallationManager installationManager, IntPtr windowHandle, bool silent)
        {
            try
            {
                await installationManager.InitializeAsync();
                await installationManager.PlanAsync();
                await installationManager.ApplyAsync(windowHandle);
            }
            catch (Exception ex)
            {
                LocalTrace.WriteLine(ex.ToString());
                Exception = ex;

                // A silent caller receives the exception through the task; the interactive path
                // keeps it in Exception and goes on to close.
                if (silent)
                {
                    throw;
                }
            }

            // Reached on success or after a non-silent failure; the flag is set first so that the
            // close below gets past NotifyViewClosing.
            IsCompleted = true;
            InvokeCloseAction();
        }

        private bool IsCompleted { get; set; }
    }
}
