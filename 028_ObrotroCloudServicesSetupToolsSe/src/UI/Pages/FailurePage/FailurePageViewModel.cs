/*
 * Builds the wizard's closing page after an unsuccessful install. It summarizes how many
 * non-prerequisite components were installed and lists each failed component with its error text
 * and commands to open its logs. FailurePageViewModel shows only Finish, relabelled to view the
 * setup log, and Close, and keeps the page selectable only while the shared Success flag is false.
 * When the page is selected, ProcessPageSelected reads the installation manager's components,
 * filters them with IsComponentFailed and wraps each in a FailureItem that holds the page's shared
 * show-log commands. Logs open in the system Notepad, and launch errors are only traced.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Input;
using Obrotro.CloudServices.SetupTools.Setup.MetaInstaller;
using Obrotro.CloudServices.SetupTools.Setup.Properties;
using Obrotro.Presentation.Controls;
using Obrotro.Presentation.Controls.PropertyEditors;
using Obrotro.Presentation.Input;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace Obrotro.CloudServices.SetupTools.Setup.UI.Pages.FailurePage
{
    /// <summary>
    /// Captures a component's name, status codes and log paths once, at construction, and derives
    /// the error flags and texts from them.
    /// </summary>
    public sealed class FailureItem
    {
        public FailureItem(InstallationManagerComponent component, ICommand showLogCommand, ICommand showRollbackLogCommand)
        {
            DisplayName = component.DisplayName;
            Status = component.Status;
            RollbackStatus = component.RollbackStatus;
            LogPath = component.LogPath;
            RollbackLogPath = component.RollbackLogPath;

            // Any nonzero status counts as an error here, including the user-exit code that
            // IsComponentFailed ignores. A reported FailureReason takes priority over the generic
            // text built from the status code.
            if (Status != 0)
            {
                HasError = true;
                ErrorText = string.IsNullOrEmpty(component.FailureReason) ? Resources.FailurePage_InstallationFailed(Status) : $"{component.FailureReason}";
            }

            // Rollback text always comes from the generic resource formatted with the code, since
            // no rollback reason string is read.
            if (RollbackStatus != 0)
            {
                HasRollbackError = true;
                RollbackErrorText = Resources.FailurePage_RollbackFailed(RollbackStatus);
            }

            // Every item receives the same two command objects from the page, and those commands
            // take a list of items as their parameter.
            ShowLogCommand = showLogCommand;
            ShowRollbackLogCommand = showRollbackLogCommand;
        }

        public string DisplayName { get; private set; }
        public int Status { get; private set; }
        public int RollbackStatus { get; private set; }
        public string LogPath { get; private set; }
        public string RollbackLogPath { get; private set; }
        public bool HasError { get; private set; }
        public string ErrorText { get; private set; }
        public bool HasRollbackError { get; private set; }
        public string RollbackErrorText { get; private set; }
        public ICommand ShowLogCommand { get; private set; }
        public ICommand ShowRollbackLogCommand { get; private set; }
    }

    public sealed class FailurePageViewModel : PageViewModel
    {
        public FailurePageViewModel(MainViewModelSharedData sharedData) : base(sharedData)
        {
            // Back and Next are hidden, Finish is relabelled to open the install log and Cancel
            // becomes Close. UpdateAction keeps the page selectable only while SharedData.Success
            // is false, and the progress page sets that flag after a completed apply.
            WizardPage = new WizardPage
            {
                Name = GetType().Name,
                Title = GetType().Name,
                InstructionText = Resources.FailurePage_InstructionText,
                ContentFunc = x => CreatePageContent(),
                BackButton =
                {
                    IsVisible = false,
                },
                NextButton =
                {
                    IsVisible = false
                },
                FinishButton =
                {
                    IsEnabled = true,
                    IsVisible = true,
                    Text = Resources.ViewInstallLog,
                },
                FinishAction = FinishAction,
                CancelButton =
                {
                    Text = Resources.CloseButtonText,

                },
                SelectedAction = x => ProcessPageSelected(),
                UpdateAction = x => x.IsSelectable = !SharedData.Success,
            };

            // The commands take an IList<FailureItem> parameter rather than one item, so a single
            // execution opens the log of every item passed.
            ShowLogCommand = new SimpleCommand<IList<FailureItem>>(ExecuteShowLog);
            ShowRollbackLogCommand = new SimpleCommand<IList<FailureItem>>(ExecuteShowRollbackLog);
        }

        public string Message
        {
            get => Get(() => Message);
            private set => Set(() => Message, value);
        }

        public IList<FailureItem> FailureItems
        {
            get => Get(() => FailureItems);
            private set => Set(() => FailureItems, value);
        }

        /// <summary>
        /// Reads the list built in ProcessPageSelected and gives null, through FirstOrDefault, when
        /// no component failed.
        /// </summary>
        public FailureItem FirstFailureItem => FailureItems.FirstOrDefault();

        public bool FailureItemsVisible
        {
            get => Get(() => FailureItemsVisible);
            private set => Set(() => FailureItemsVisible, value);
        }


        /// <summary>
        /// Returning true lets Close proceed unconditionally from this page.
        /// </summary>
        protected override bool ProcessCancel()
        {
            return true;
        }

        private void ProcessPageSelected()
        {
            SharedData.MetaInstallerLogger.Write(LogEntryType.Info, "FailurePageViewModel.ProcessPageSelected - entry - Install FAILED XXXXXXXXXXXXXXXXXXXXXXXX.");

            // The text is chosen on each selection because SharedData.Canceled is set by the
            // progress page during the run.
            WizardPage.InstructionText = SharedData.Canceled ? Resources.FailurePage_InstructionTextCanceled : Resources.FailurePage_InstructionText;

            // The summary counts only non-prerequisite components. For example, 5 such components
            // with 3 marked Installed give the message arguments (3, 5). The failure list below
            // also includes prerequisites.
            List<InstallationManagerComponent> allComponents = SharedData.InstallationManager.Components.Where(x => !x.Prerequisite).ToList();
            List<InstallationManagerComponent> installedComponents = allComponents.Where(x => x.Installed).ToList();
            int totalCount = allComponents.Count;
            int installedCount = installedComponents.Count;
            Message = Resources.FailurePage_ComponentsInstalled(installedCount, totalCount);

            // Failed components are sorted by display name and exposed as a read-only list.
            // FailureItemsVisible is false when the list is empty, as in a run whose only nonzero
            // codes are the user-exit code.
            FailureItems = SharedData.InstallationManager.Components
                                .Where(IsComponentFailed)
                                 .OrderBy(x => x.DisplayName)
                                 .Select(x => new FailureItem(x, ShowLogCommand, ShowRollbackLogCommand))
                                 .ToList()
                                 .AsReadOnly();

            FailureItemsVisible = FailureItems.Any();
        }

        /// <summary>
        /// A component fails when either its forward or its rollback status is nonzero and not the
        /// user-exit code. For example, Status 0 with RollbackStatus 5 is listed, while the
        /// user-exit code as Status with RollbackStatus 0 is not.
        /// </summary>
        private static bool IsComponentFailed(InstallationManagerComponent component)
        {
            bool forwardProgressError = component.Status != 0 && component.Status != unchecked((int)0x80070642); // 0x80070642 - ERROR_INSTALL_USEREXIT - the user cancelled the installation
            bool rollbackError = component.RollbackStatus != 0 && component.RollbackStatus != unchecked((int)0x80070642);

            return forwardProgressError || rollbackError;
        }

        private ICommand ShowLogCommand { get; set; }
        private ICommand ShowRollbackLogCommand { get; set; }

        private static void ExecuteShowLog(IList<FailureItem> items)
        {
            foreach (FailureItem item in items)
            {
                ShowLog(item.LogPath);
            }
        }

        private static void ExecuteShowRollbackLog(IList<FailureItem> items)
        {
            foreach (FailureItem item in items)
            {
                ShowLog(item.RollbackLogPath);
            }
        }

        /// <summary>
        /// Launches Notepad from the system folder with the path as its argument and does not wait
        /// for it. Disposing the Process object only releases the handle and leaves Notepad open.
        /// Any launch failure is traced and swallowed, so it never propagates to the caller.
        /// </summary>
        private static void ShowLog(string path)
        {
            try
            {
                using Process notepad = Process.Start(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.System), "notepad.exe"), path);
            }
            catch (Exception ex)
            {
                LocalTrace.WriteLine(ex.ToString());
            }
        }

        /// <summary>
        /// Finish opens the meta-installer's own log file rather than the per-component logs.
        /// </summary>
        private void FinishAction(WizardPage wizardPage)
        {
            ShowLog(SharedData.MetaInstallerLogger.LogFilePath);
        }
    }
}
