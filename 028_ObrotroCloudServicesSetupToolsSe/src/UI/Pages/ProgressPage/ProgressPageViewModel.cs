/*
 * Drives and displays the install run. When the page is selected, it plans and applies the bundle
 * through the installation manager, then advances the wizard by itself. The constructor subscribes
 * to the bootstrapper engine's cache, apply, progress and error events. Each handler marshals its
 * update onto the UI thread with Dispatcher.Invoke and, through ReportResult, answers the engine
 * with Abort once a cancel is pending. ProcessCancel and the handlers share the cancel flags under
 * one lock object, and a refused elevation prompt opens a confirm dialog that either cancels or
 * restarts the wizard.
 */
using System;
using System.IO;
using System.Linq.Expressions;
using Obrotro.CloudServices.SetupTools.Setup.MetaInstaller;
using Obrotro.CloudServices.SetupTools.Setup.Properties;
using Obrotro.CloudServices.SetupTools.Setup.UI;
using Obrotro.CloudServices.SetupTools.Setup.UI.MessageBox;
using Obrotro.CloudServices.SetupTools.UI;
using Obrotro.CloudServices.SetupTools.Shared.Core;
using Obrotro.CloudServices.SetupTools.Shared.Core.Configuration;
using Obrotro.Presentation.Controls;
using Obrotro.Presentation.Controls.PropertyEditors;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace Obrotro.CloudServices.SetupTools.Setup.UI.Pages.ProgressPage
{
    public sealed class ProgressPageViewModel : PageViewModel
    {
        /// <summary>
        /// Serializes the cancel bookkeeping in ProcessCancel. Each event handler enters and leaves
        /// it with an empty body, so the handler waits for any ProcessCancel in progress before it
        /// reads CancellationPending.
        /// </summary>
        private readonly object _taskNotificationLockObject = new object();

        public ProgressPageViewModel(MainViewModelSharedData sharedData) : base(sharedData)
        {
            // Next and Finish stay hidden and disabled during the run. Only Cancel is offered, and
            // the page advances itself when the run ends.
            WizardPage = new WizardPage
            {
                Name = GetType().Name,
                Title = GetType().Name,
                ContentFunc = x => CreatePageContent(),
                NextButton =
                {
                    IsEnabled = false,
                    IsVisible = false,
                },
                FinishButton =
                {
                    IsEnabled = false,
                    IsVisible = false,
                },
                CancelButton =
                {
                    IsEnabled = true,
                    IsVisible = true,
                    Text = Resources.CancelButtonText,
                },
                SelectedAction = x => ProcessPageSelected(),
            };


            // Progress properties start empty and at zero before any engine event can arrive.
            ResetStatus();

            // attach to bootstrapper events.
            sharedData.InstallationManager.Events.CacheBegin += BootstrapperCacheBegin;
            sharedData.InstallationManager.Events.CachePackageBegin += BootstrapperCachePackageBegin;
            sharedData.InstallationManager.Events.CacheAcquireProgress += BootstrapperCacheAcquireProgress;
            sharedData.InstallationManager.Events.CacheComplete += BootstrapperCacheComplete;
            sharedData.InstallationManager.Events.ApplyBegin += BootstrapperApplyBegin;
            sharedData.InstallationManager.Events.ExecutePackageBegin += BootstrapperExecutePackageBegin;
            sharedData.InstallationManager.Events.ExecuteProgress += BootstrapperExecuteProgress;
            sharedData.InstallationManager.Events.ApplyComplete += BootstrapperApplyComplete;
            // Handlers are attached once, in the constructor, and serve every run started from
            // ProcessPageSelected.
            sharedData.InstallationManager.Events.Error += BootstrapperError;

        }

        public string CachePackage
        {
            get => Get(() => CachePackage);
            private set => Set(() => CachePackage, value);
        }

        public int CacheProgress
        {
            get => Get(() => CacheProgress);
            private set => Set(() => CacheProgress, value);
        }

        public string ApplyPackage
        {
            get => Get(() => ApplyPackage);
            private set => Set(() => ApplyPackage, value);
        }

        public int ApplyProgress
        {
            get => Get(() => ApplyProgress);
            private set => Set(() => ApplyProgress, value);
        }

        public bool ApplyVisible
        {
            get => Get(() => ApplyVisible);
            private set => Set(() => ApplyVisible, value);
        }

        /// <summary>
        /// Returns true only after a refused elevation prompt whose cancel was confirmed, which
        /// lets the wizard close. Every other path returns false, and the cancel is carried out by
        /// having the engine abort through ReportResult.
        /// </summary>
        protected override bool ProcessCancel()
        {
            SharedData.MetaInstallerLogger.Write(LogEntryType.Info, "ProgressPageViewModel.ProcessCancel - entry - install cancelled.");

            lock (_taskNotificationLockObject)
            {
                // if the action was canceled while elevation was required, we now exit the wizard
                if (ElevationCanceled && !ElevationCanceledWithRestart)
                {
                    return true;
                }

                // if we're already cancelng, don't allow another cancel.
                if (CancellationPending)
                {
                    return false;
                }

                // When base.ProcessCancel approves, CancellationPending makes later engine
                // callbacks answer Abort, disabling Cancel blocks repeat requests, and
                // SharedData.Canceled later selects the canceled instruction text on the failure
                // page.
                if (base.ProcessCancel())
                {
                    CancellationPending = true;
                    WizardPage.CancelButton.IsEnabled = false;
                    SharedData.Canceled = true;
                }
            }

            return false;
        }

        /// <summary>
        /// Cancel state shared between UI-thread code and engine callbacks, cleared at the start of
        /// each run.
        /// </summary>
        private bool CancellationPending { get; set; }
        private bool ElevationCanceled { get; set; }
        private bool ElevationCanceledWithRestart { get; set; }

        /// <summary>
        /// Declared async void because it runs from the SelectedAction delegate. Plan and apply
        /// exceptions are caught below, and the method ends by pressing Next itself.
        /// </summary>
        private async void ProcessPageSelected()
        {
            SharedData.MetaInstallerLogger.Write(LogEntryType.Info, "ProgressPageViewModel.ProcessPageSelected - entry.");

            // Every flag and the progress display are cleared, so nothing from a previous run
            // carries over.
            SharedData.Success = false;
            SharedData.Canceled = false;
            CancellationPending = false;
            ElevationCanceled = false;
            ElevationCanceledWithRestart = false;
            WizardPage.CancelButton.IsEnabled = true;
            ResetStatus();

            try
            {
                SharedData.MetaInstallerLogger.Write(LogEntryType.Info, "ProgressPageViewModel.ProcessPageSelected - PlanAsync.");
                // Plan runs before apply. The dialog host's window handle is then passed to
                // ApplyAsync as the parent window.
                await SharedData.InstallationManager.PlanAsync();

                SharedData.MetaInstallerLogger.Write(LogEntryType.Info, "ProgressPageViewModel.ProcessPageSelected - ApplyAsync.");
                await SharedData.InstallationManager.ApplyAsync(SharedData.DialogHost.ParentWindowHandle);

                // Success is set only when both steps finish without throwing. Otherwise the
                // failure page stays selectable.
                SharedData.Success = true;
            }
            catch (OperationCanceledException ex)
            {
                LocalTrace.WriteLine(ex.ToString());

                // Elevation-related cancellation leaves the normal flow: neither branch sets
                // Canceled or reaches the automatic Next.
                if (ElevationCanceled)
                {
                    if (ElevationCanceledWithRestart)
                    {
                        // restart the installer in this instance
                        ((PropertyEditor)SharedData.Wizard).Start();
                        return;
                    }

                    // Executes Cancel and blocks until it completes. ProcessCancel, if reached,
                    // returns true because ElevationCanceled is set without restart.
                    WizardPage.CancelButton.Execute().Wait();
                    return;
                }

                // An ordinary cancel that aborted the engine is recorded, so the failure page
                // shows the canceled instructions.
                SharedData.Canceled = true;
            }
            catch (Exception ex)
            {
                // Other exceptions are only traced, and Success remains false.
                LocalTrace.WriteLine(ex.ToString());
            }

            // automatically show the next page.
            await WizardPage.NextButton.Execute();
        }

        /// <summary>
        /// Each cache and apply handler follows one pattern: log, wait on the lock, then update the
        /// progress properties on the UI thread and, where the args carry a result, let
        /// ReportResult request Abort. The lock is released before Dispatcher.Invoke, so a handler
        /// never holds it while blocked on the UI thread.
        /// </summary>
        private void BootstrapperCacheBegin(object sender, CacheBeginEventArgs e)
        {
            SharedData.MetaInstallerLogger.Write(LogEntryType.Info, "ProgressPageViewModel.BootstrapperCacheBegin - entry");

            lock (_taskNotificationLockObject)
            {
            }

            Dispatcher.Invoke(() =>
              {
                  CachePackage = string.Empty;
                  CacheProgress = 0;
                  ReportResult(e);
              });
        }

        /// <summary>
        /// Maps the engine package id to its component display name. An unknown id leaves
        /// CachePackage null.
        /// </summary>
        private void BootstrapperCachePackageBegin(object sender, CachePackageBeginEventArgs e)
        {
            SharedData.MetaInstallerLogger.Write(LogEntryType.Info, "ProgressPageViewModel.BootstrapperCachePackageBegin - entry - {0}", e.PackageId);

            lock (_taskNotificationLockObject)
            {
            }

            Dispatcher.Invoke(() =>
              {
                  InstallationManagerComponent component = SharedData.InstallationManager.GetComponent(e.PackageId);
                  CachePackage = component?.DisplayName;
                  ReportResult(e);
              });
        }

        private void BootstrapperCacheAcquireProgress(object sender, CacheAcquireProgressEventArgs e)
        {
            SharedData.MetaInstallerLogger.Write(LogEntryType.Info, "ProgressPageViewModel.BootstrapperCacheAcquireProgress - entry - {0}", e.PayloadId);

            lock (_taskNotificationLockObject)
            {
            }

            Dispatcher.Invoke(() =>
              {
                  CacheProgress = e.OverallPercentage;
                  ReportResult(e);
              });
        }

        /// <summary>
        /// Forces the cache bar to 100 whatever e.Status holds, and gives no Abort answer.
        /// </summary>
        private void BootstrapperCacheComplete(object sender, CacheCompleteEventArgs e)
        {
            SharedData.MetaInstallerLogger.Write(LogEntryType.Info, "ProgressPageViewModel.BootstrapperCacheComplete - entry - stastus {0}", e.Status);

            lock (_taskNotificationLockObject)
            {
            }

            Dispatcher.Invoke(() =>
              {
                  CachePackage = string.Empty;
                  CacheProgress = 100;
              });
        }

        /// <summary>
        /// Clears the package name, resets apply progress to 0 and shows the apply section.
        /// </summary>
        private void BootstrapperApplyBegin(object sender, ApplyBeginEventArgs e)
        {
            SharedData.MetaInstallerLogger.Write(LogEntryType.Info, "ProgressPageViewModel.BootstrapperApplyBegin - entry");

            lock (_taskNotificationLockObject)
            {
            }

            Dispatcher.Invoke(() =>
              {
                  ApplyPackage = string.Empty;
                  ApplyProgress = 0;
                  ApplyVisible = true;
                  ReportResult(e);
              });
        }

        private void BootstrapperExecutePackageBegin(object sender, ExecutePackageBeginEventArgs e)
        {
            SharedData.MetaInstallerLogger.Write(LogEntryType.Info, "ProgressPageViewModel.BootstrapperExecutePackageBegin - entry - {0}", e.PackageId);

            lock (_taskNotificationLockObject)
            {
            }

            Dispatcher.Invoke(() =>
              {
                  InstallationManagerComponent component = SharedData.InstallationManager.GetComponent(e.PackageId);
                  ApplyPackage = component?.DisplayName;
                  ReportResult(e);
              });
        }

        /// <summary>
        /// Writes no log entry. ApplyProgress takes the overall percentage, and each call is a
        /// point where a pending cancel becomes Abort.
        /// </summary>
        private void BootstrapperExecuteProgress(object sender, ExecuteProgressEventArgs e)
        {
            lock (_taskNotificationLockObject)
            {
            }

            Dispatcher.Invoke(() =>
              {
                  ApplyProgress = e.OverallPercentage;
                  ReportResult(e);
              });
        }

        /// <summary>
        /// Only clears the package name, so ApplyProgress keeps its last value.
        /// </summary>
        private void BootstrapperApplyComplete(object sender, ApplyCompleteEventArgs e)
        {
            SharedData.MetaInstallerLogger.Write(LogEntryType.Info, "ProgressPageViewModel.BootstrapperApplyComplete - entry");

            lock (_taskNotificationLockObject)
            {
            }

            Dispatcher.Invoke(() =>
              {
                  ApplyPackage = string.Empty;
              });
        }

        /// <summary>
        /// Only an elevation error with code 1602 is acted on. Any other error is just logged here.
        /// </summary>
        private void BootstrapperError(object sender, Microsoft.Tools.WindowsInstallerXml.Bootstrapper.ErrorEventArgs e)
        {
            SharedData.MetaInstallerLogger.Write(LogEntryType.Info, "ProgressPageViewModel.BootstrapperError - entry - {0} - {1}", e.PackageId, e.ErrorMessage);

            lock (_taskNotificationLockObject)
            {
            }

            // https://www.firegiant.com/wix/tutorial/upgrades-and-modularization/rock-solid-upgrades-packaging/
            if (e.ErrorType == ErrorType.Elevate && e.ErrorCode == 1602)
            {
                // User cancel
                Dispatcher.Invoke(() =>
                  {
                      // The confirm dialog is built and shown on the UI thread.
                      SetupDialogWindowModel dialog = new()
                      {
                          Caption = Resources.TitleFull(SharedData.InstallationManager.BootstrapperApplicationData.Properties.DisplayName),
                          Text = Resources.ConfirmCancel,
                          Icon = MessageDialogIcon.Question,
                          Buttons = MessageDialogButton.OKCancel,
                      };

                      // CancellationPending and ElevationCanceled are set before the dialog opens,
                      // so they hold whatever the answer is.
                      CancellationPending = true;
                      WizardPage.CancelButton.IsEnabled = false;
                      ElevationCanceled = true;
                      // A false result from ShowDialog flags a restart. ProcessPageSelected then
                      // restarts the wizard instead of cancelling, and ProcessCancel stops
                      // returning true.
                      ElevationCanceledWithRestart = !SharedData.DialogHost.ShowDialog(dialog);
                  });
            }
        }

        /// <summary>
        /// Sets the engine's answer to Abort once a cancel is pending and otherwise leaves Result
        /// untouched. This is the path by which a user cancel reaches the running plan or apply.
        /// </summary>
        private void ReportResult(ResultEventArgs eventArgs)
        {
            if (CancellationPending)
            {
                eventArgs.Result = Result.Abort;
            }
        }

        /// <summary>
        /// Restores empty package names, zero progress and a visible apply section. It is called
        /// from the constructor and at the start of each run.
        /// </summary>
        private void ResetStatus()
        {
            CachePackage = string.Empty;
            CacheProgress = 0;
            ApplyPackage = string.Empty;
            ApplyProgress = 0;
            ApplyVisible = true;
        }
    }
}
