/*
 * Backs the final failure page of the setup wizard, which shows only a Close button and is
 * selectable only while SharedData.Success is false. Each time the page is selected, it computes a
 * summary of installed non-prerequisite components. It also builds a sorted, read-only list of
 * rows for components whose install or rollback status is a real error, ignoring the user-exit
 * code. Each row carries the page's two log commands, which open the chosen log files in the
 * system notepad.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Input;
using Obrotro.CloudServices.SetupTools.Setup.MetaInstaller;
using Obrotro.CloudServices.SetupTools.Setup.UI.Properties;
using Obrotro.Presentation.Controls.PropertyEditors;
using Obrotro.Presentation.Input;
using Environment = System.Environment;

namespace Obrotro.CloudServices.SetupTools.Setup.UI.Pages.FailurePage
{
    public sealed class FailurePageViewModel : PageViewModel
    {
        /// <summary>
        /// The literal exceeds int.MaxValue, so the cast must be unchecked and wraps to a negative
        /// int. Statuses equal to this value are not counted as failures.
        /// </summary>
        private const int ErrorInstallUserExit = unchecked((int)0x80070642);

        public FailurePageViewModel(MainViewModelSharedData sharedData)
            : base(sharedData)
        {
            WizardPage = new WizardPage
            {
                Name = GetType().Name,
                Title = GetType().Name,
                ShowFailureIcon = false,
                ContentFunc = _ => CreatePageContent(),
                BackButton =
                {
                    IsEnabled = false,
                    IsVisible = false
                },
                NextButton =
                {
                    IsEnabled = false,
                    IsVisible = false
                },
                FinishButton =
                {
                    IsEnabled = true,
                    IsVisible = true,
                    Text = Resources.CloseButtonText
                },
                CancelButton =
                {
                    IsEnabled = false,
                    IsVisible = false
                },
                SelectedAction = _ => ProcessPageSelected(),
                UpdateAction = x => x.IsSelectable = !SharedData.Success
            };

            // Both commands take the list of selected rows as their parameter. The same two
            // instances are handed to every FailureItem built in ProcessPageSelected, so they must
            // exist before the page is first selected.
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
        /// Null when no component failed.
        /// </summary>
        public FailureItem FirstFailureItem => FailureItems.FirstOrDefault();

        public bool FailureItemsVisible
        {
            get => Get(() => FailureItemsVisible);
            private set => Set(() => FailureItemsVisible, value);
        }

        /// <summary>
        /// Reports cancel as allowed without consulting the base handling.
        /// </summary>
        protected override bool ProcessCancel()
        {
            return true;
        }

        #region Page Handling

        private void ProcessPageSelected()
        {
            // The summary counts exclude prerequisites. With 5 non-prerequisite components of
            // which 3 are installed, the message receives (3, 5).
            var allComponents = SharedData.InstallationManager.Components.Where(x => !x.Prerequisite).ToList();
            var installedComponents = allComponents.Where(x => x.Installed).ToList();
            var total = allComponents.Count;
            var failed = installedComponents.Count;
            Message = Resources.FailurePage_ComponentsInstalled(failed, total);

            // Unlike the counts, failure rows include prerequisite components too. Rows are
            // ordered by display name, and the list is rebuilt on every selection.
            FailureItems = SharedData.InstallationManager.Components
                .Where(IsComponentFailed)
                .OrderBy(x => x.DisplayName)
                .Select(x => new FailureItem(x, ShowLogCommand, ShowRollbackLogCommand)).ToList().AsReadOnly();

            // The list is hidden when no component passes IsComponentFailed, for example when
            // every status is 0 or the user-exit code.
            FailureItemsVisible = FailureItems.Any();
        }

        private static bool IsComponentFailed(InstallationManagerComponent component)
        {
            // Status 0x80070642 with RollbackStatus 0 is not a failure. Status 5 is a failure, and
            // so is RollbackStatus 5 even when Status is 0.
            var failed = (component.Status != 0) && (component.Status != ErrorInstallUserExit);
            var rollbackFailed = (component.RollbackStatus != 0) && (component.RollbackStatus != ErrorInstallUserExit);
            return failed || rollbackFailed;
        }

        private ICommand ShowLogCommand { get; }

        private ICommand ShowRollbackLogCommand { get; }

        /// <summary>
        /// Opens one editor for each item in the parameter list; an empty list opens nothing.
        /// </summary>
        private static void ExecuteShowLog(IList<FailureItem> items)
        {
            foreach (var item in items)
            {
                ShowLog(item.LogPath);
            }
        }

        private static void ExecuteShowRollbackLog(IList<FailureItem> items)
        {
            foreach (var item in items)
            {
                ShowLog(item.RollbackLogPath);
            }
        }

        /// <summary>
        /// Notepad is located in the system folder. The using only releases the process handle and
        /// does not wait for the editor. Any start failure is traced and swallowed, so the page
        /// stays open.
        /// </summary>
        private static void ShowLog(string path)
        {
            try
            {
                var editor = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.System), "notepad.exe");
                using (Process.Start(editor, path))
                {
                }
            }
            catch (Exception exception)
            {
                LocalTrace.WriteLine(exception.ToString());
            }
        }

        #endregion
    }
}
