/*
 * Backs the progress page that runs the installation. On each selection it resets its flags and
 * status, then awaits the installation manager's plan and apply steps. Bootstrapper events arrive
 * off the UI thread, and each handler marshals onto the dispatcher to update cache and apply
 * package names and percentages. Once a cancel is pending, the handlers answer Abort. Cancel comes
 * either from the Cancel button through ProcessCancel or from a declined elevation, which asks for
 * confirmation and then cancels or restarts the wizard. ApplyComplete records success and advances
 * to the next page.
 */
using System;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Obrotro.CloudServices.SetupTools.Setup.MetaInstaller;
using Obrotro.CloudServices.SetupTools.Setup.UI.MessageBox;
using Obrotro.CloudServices.SetupTools.Setup.UI.Properties;
using Obrotro.Presentation.Controls.PropertyEditors;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace Obrotro.CloudServices.SetupTools.Setup.UI.Pages.ProgressPage
{
    public sealed class ProgressPageViewModel : PageViewModel
    {
        /// <summary>
        /// Guards ProcessCancel. Every event handler takes and releases this lock with an empty
        /// body, so each one first waits for any ProcessCancel in progress to finish.
        /// </summary>
        private readonly object _taskNotificationLockObject = new object();

        public ProgressPageViewModel(MainViewModelSharedData sharedData)
            : base(sharedData)
        {
            WizardPage = new WizardPage
            {
                Name = GetType().Name,
                Title = GetType().Name,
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
                    IsEnabled = false,
                    IsVisible = false
                },
                CancelButton =
                {
                    IsEnabled = true,
                    IsVisible = true,
                    Text = Resources.CancelButtonText
                },
                SelectedAction = _ => ProcessPageSelected()
            };

            // Gives the bound properties their initial values before the first selection: empty
            // names and zero progress.
            ResetStatus();

            // Register our bootstrapping events.
            sharedData.InstallationManager.Events.CacheBegin += BootstrapperCacheBegin;
            // These subscriptions are made once per view model and are reused on every selection.
            // Nothing in this class removes them.
            sharedData.InstallationManager.Events.CachePackageBegin += BootstrapperCachePackageBegin;
            sharedData.InstallationManager.Events.CacheAcquireProgress += BootstrapperCacheAcquireProgress;
            sharedData.InstallationManager.Events.CacheComplete += BootstrapperCacheComplete;
            sharedData.InstallationManager.Events.ApplyBegin += BootstrapperApplyBegin;
            sharedData.InstallationManager.Events.ExecutePackageBegin += BootstrapperExecutePackageBegin;
            sharedData.InstallationManager.Events.ExecuteProgress += BootstrapperExecuteProgress;
            sharedData.InstallationManager.Events.ApplyComplete += BootstrapperApplyComplete;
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

        #region Cancel Handling

        /// <summary>
        /// After a declined elevation without restart, cancel goes through immediately. While a
        /// cancel is already pending, further clicks are ignored. Otherwise the base decides. If it
        /// agrees, the cancel is marked pending, the Cancel button is disabled and
        /// SharedData.Canceled is set. The method still returns false, so the page stays put while
        /// the bootstrapper receives Abort on its next event.
        /// </summary>
        protected override bool ProcessCancel()
        {
            lock (_taskNotificationLockObject)
            {
                if (ElevationCanceled && !ElevationCanceledWithRestart)
                {
                    return true;
                }

                if (CancellationPending)
                {
                    return false;
                }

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
        /// Once true, every handler that calls ReportResult answers Abort.
        /// </summary>
        private bool CancellationPending { get; set; }

        private bool ElevationCanceled { get; set; }

        /// <summary>
        /// True when ShowDialog returned false for the confirm-cancel question. In that case the
        /// wizard is restarted instead of cancelled.
        /// </summary>
        private bool ElevationCanceledWithRestart { get; set; }

        #endregion

        #region Page Handling

        private async void ProcessPageSelected()
        {
            // All flags are reset on each selection, so a run after a wizard restart begins clean.
            SharedData.Success = false;
            SharedData.Canceled = false;
            CancellationPending = false;
            ElevationCanceled = false;
            ElevationCanceledWithRestart = false;
            WizardPage.CancelButton.IsEnabled = true;
            ResetStatus();

            try
            {
                // The window handle is read before the awaits. ConfigureAwait(false) may resume
                // off the UI thread, which is why the catch below uses Dispatcher.Invoke for
                // wizard actions.
                var parent = SharedData.DialogHost.ParentWindowHandle;
                await SharedData.InstallationManager.PlanAsync().ConfigureAwait(false);
                await SharedData.InstallationManager.ApplyAsync(parent).ConfigureAwait(false);
            }
            catch (OperationCanceledException exception)
            {
                LocalTrace.WriteLine(exception.ToString());
                // After a declined elevation, a restart starts the wizard over. Otherwise the
                // Cancel button is executed, which re-enters ProcessCancel; because
                // ElevationCanceled is set and no restart was requested, that call returns true.
                if (ElevationCanceled)
                {
                    Dispatcher.Invoke(ElevationCanceledWithRestart
                        ? new Action(SharedData.Wizard.Start)
                        : () => WizardPage.CancelButton.Execute());
                }
                else
                {
                    SharedData.Canceled = true;
                }
            }
            catch (Exception exception)
            {
                // The method is async void, so no caller can observe a failure. Errors are
                // therefore stored in SharedData.Exception.
                LocalTrace.WriteLine(exception.ToString());
                SharedData.Exception = exception;
            }
        }

        /// <summary>
        /// Only ever sets Abort. Otherwise the result the bootstrapper placed in the arguments is
        /// left untouched.
        /// </summary>
        private void ReportResult(ResultEventArgs eventArgs)
        {
            if (CancellationPending)
            {
                eventArgs.Result = Result.Abort;
            }
        }

        private void ResetStatus()
        {
            CachePackage = string.Empty;
            CacheProgress = 0;
            ApplyPackage = string.Empty;
            ApplyProgress = 0;
            ApplyVisible = true;
        }

        #endregion

        #region Installation Events

        private void BootstrapperCacheBegin(object sender, CacheBeginEventArgs e)
        {
            // The empty lock body only waits for a concurrent ProcessCancel to release the lock,
            // so the CancellationPending flag it sets is settled before ReportResult reads it.
            lock (_taskNotificationLockObject)
            {
            }

            // Dispatcher.Invoke is synchronous, so the bootstrapper thread stays blocked until
            // ReportResult has written any Abort into e.
            Dispatcher.Invoke(() =>
                {
                    CachePackage = string.Empty;
                    CacheProgress = 0;
                    ReportResult(e);
                });
        }

        private void BootstrapperCachePackageBegin(object sender, CachePackageBeginEventArgs e)
        {
            lock (_taskNotificationLockObject)
            {
            }

            Dispatcher.Invoke(() =>
                {
                    // An unknown package id gives a null component, which shows as a null name
                    // rather than throwing.
                    var component = SharedData.InstallationManager.GetComponent(e.PackageId);
                    CachePackage = component?.DisplayName;
                    ReportResult(e);
                });
        }

        private void BootstrapperCacheAcquireProgress(object sender, CacheAcquireProgressEventArgs e)
        {
            lock (_taskNotificationLockObject)
            {
            }

            Dispatcher.Invoke(() =>
                {
                    // The overall percentage goes straight to the bar; for example, 40 gives 40.
                    CacheProgress = e.OverallPercentage;
                    ReportResult(e);
                });
        }

        private void BootstrapperCacheComplete(object sender, CacheCompleteEventArgs e)
        {
            lock (_taskNotificationLockObject)
            {
            }

            Dispatcher.Invoke(() =>
                {
                    // Completion forces the bar to 100. ReportResult is not called here, so this
                    // event is never answered with Abort.
                    CachePackage = string.Empty;
                    CacheProgress = 100;
                });
        }

        private void BootstrapperApplyBegin(object sender, ApplyBeginEventArgs e)
        {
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
            lock (_taskNotificationLockObject)
            {
            }

            Dispatcher.Invoke(() =>
                {
                    var component = SharedData.InstallationManager.GetComponent(e.PackageId);
                    ApplyPackage = component?.DisplayName;
                    ReportResult(e);
                });
        }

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

        private void BootstrapperApplyComplete(object sender, ApplyCompleteEventArgs e)
        {
            lock (_taskNotificationLockObject)
            {
            }

            Dispatcher.Invoke(() =>
                {
                    ApplyPackage = string.Empty;
                    // Only status 0 counts as success, and the wizard advances either way. The
                    // failure page is selectable when Success is false.
                    SharedData.Success = e.Status == 0;
                    WizardPage.NextButton.Execute();
                });
        }

        private void BootstrapperError(object sender, ErrorEventArgs e)
        {
            lock (_taskNotificationLockObject)
            {
            }

            // Only an elevation error with code 1602 is handled here. Every other error is left
            // with the result the bootstrapper supplied.
            if ((e.ErrorType == ErrorType.Elevate) && (e.ErrorCode == 1602)) // User cancelled installation.
            {
                Dispatcher.Invoke(() =>
                    {
                        var model = new SetupDialogWindowModel
                        {
                            Caption = Resources.TitleFull(SharedData.InstallationManager.BootstrapperApplicationData.Properties.DisplayName),
                            Text = Resources.ConfirmCancel,
                            Icon = SetupTools.UI.MessageDialogIcon.Question,
                            Buttons = SetupTools.UI.MessageDialogButton.YesNo
                        };

                        // The cancel is marked pending before the dialog is shown, so the run is
                        // aborted whatever the user answers. The answer only decides whether the
                        // catch in ProcessPageSelected restarts the wizard or cancels it.
                        CancellationPending = true;
                        WizardPage.CancelButton.IsEnabled = false;

                        ElevationCanceled = true;
                        ElevationCanceledWithRestart = !SharedData.DialogHost.ShowDialog(model);
                    });
            }
        }

        #endregion
    }
}
