/*
 * View model for the terms-of-service wizard page. On selection it downloads the RTF document from
 * the configured URI into a FlowDocument, disabling the page and showing progress while it loads.
 * If loading fails, the error is logged and the page moves itself forward through the Next button.
 * Next is enabled only while EulaAccepted is true. When a document was loaded, Next posts the
 * agreement for the selected customer before marking the terms accepted. The page is selectable
 * only when the configuration carries terms of service.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Documents;
using Obrotro.CloudServices.Registry.Api.Models;
using Obrotro.CloudServices.SetupTools.Setup.UI.Utilities;
using Obrotro;
using Obrotro.Presentation.Controls.PropertyEditors;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace Obrotro.CloudServices.SetupTools.Setup.UI.Pages.EulaPage
{
    public sealed class EulaPageViewModel : PageViewModel
    {
        public EulaPageViewModel(MainViewModelSharedData sharedData)
            : base(sharedData)
        {
            WizardPage = new WizardPage
            {
                Name = GetType().Name,
                Title = GetType().Name,
                ContentFunc = _ => CreatePageContent(),
                BackButton = {IsEnabled = false, IsVisible = false},
                NextButton =
                {
                    IsEnabled = false,
                    IsVisible = true,
                    Text = Properties.Resources.EulaPage_FinishButtonText
                },
                FinishButton = {IsEnabled = false, IsVisible = false},
                CancelButton = {IsEnabled = false, IsVisible = false},
                SelectedAction = _ => { ProcessPageSelected(); },
                PreviewNextFuncAsync = _ => ProcessNext(),
                UpdateAction = _ => { UpdatePage(); },
                IsNavigationPaneVisible = true,
                IsChromeVisible = true,
                IsProgress = false
            };

            // Re-running the page update whenever the checkbox-bound flag changes keeps the Next
            // button's enabled state in step with EulaAccepted.
            WhenPropertyChanges(() => EulaAccepted,
                x => { WizardPage.Update(); });

            InvokeAllRegisteredActions();
        }

        public FlowDocument EulaDocument
        {
            get { return Get(() => EulaDocument); }
            private set { Set(() => EulaDocument, value); }
        }

        public bool IsEulaVisible
        {
            get { return Get(() => IsEulaVisible); }
            set { Set(() => IsEulaVisible, value); }
        }

        public bool EulaAccepted
        {
            get { return Get(() => EulaAccepted); }
            set { Set(() => EulaAccepted, value); }
        }

        private void UpdatePage()
        {
            WizardPage.NextButton.IsEnabled = EulaAccepted;
            WizardPage.IsSelectable = SharedData.Configuration.TermsOfService != null;
        }

        private async void ProcessPageSelected()
        {
            try
            {
                // A document that is already loaded means the page is being revisited, so no new
                // download is made.
                if (EulaDocument != null)
                {
                    EnablePage();
                    return;
                }

                await DownloadTermsOfServiceDocument();
            }
            catch (Exception e)
            {
                SharedData.InstallationManager.Log(LogLevel.Error, "Get terms of service document failed: {0}", e.Message);

                //Skip page to finish
                await Task.Delay(200);
                // With no document loaded, ProcessNext returns true at once, so a failed download
                // moves past this page.
                await WizardPage.NextButton.Execute();
            }
        }

        private async Task<bool> ProcessNext()
        {
            try
            {
                DisablePage();
                // Without a document there is nothing to agree to, so navigation continues without
                // calling the service.
                if (EulaDocument == null)
                {
                    return true;
                }

                await SetTermsOfServiceAgreement();
                SharedData.Configuration.TermsOfService.Accepted = true;

                EnablePage();
                return true;
            }
            catch (Exception e)
            {
                // A failure to post the agreement is logged but still treated as accepted, and
                // navigation continues.
                SharedData.InstallationManager.Log(LogLevel.Error, "Accept terms of service failed: {0}", e.Message);

                SharedData.Configuration.TermsOfService.Accepted = true;
                EnablePage();
                return true;
            }
        }

        private async Task DownloadTermsOfServiceDocument()
        {
            DisablePage();

            var url = SharedData.Configuration.TermsOfService.RtfContentUri;

            // Retry trace: the first failure raises currentRetry to 1, waits 100 ms and tries
            // again. A second failure raises it to 2, which exceeds 1, so the exception is
            // rethrown to ProcessPageSelected.
            var currentRetry = 0;
            System.IO.Stream stream;
            while (true)
            {
                try
                {
                    stream = await new System.Net.Http.HttpClient().GetStreamAsync(url);
                }
                catch (Exception)
                {
                    // Failed to download Terms Of Service document: retry.
                    SharedData.InstallationManager.Log(LogLevel.Standard, $"{nameof(DownloadTermsOfServiceDocument)} failed. CurrentRetry: {currentRetry}. RetryCount: 1");

                    currentRetry++;
                    if (currentRetry > 1)
                        throw; // Decided not to retry.

                    await Task.Delay(100);
                    continue;
                }
                break;
            }

            var flowDocument = new FlowDocument();
            var textRange = new TextRange(flowDocument.ContentStart, flowDocument.ContentEnd);
            textRange.Load(stream, DataFormats.Rtf);
            // Assigned only after a successful load; ProcessPageSelected and ProcessNext check
            // this value for null.
            EulaDocument = flowDocument;

            EnablePage();
        }

        /// <summary>
        /// Used while downloading or posting: it blocks page input, shows progress and hides the
        /// document.
        /// </summary>
        private void DisablePage()
        {
            WizardPage.IsEnabled = false;
            WizardPage.IsProgress = true;
            IsEulaVisible = false;
        }

        private void EnablePage()
        {
            WizardPage.IsEnabled = true;
            WizardPage.IsProgress = false;
            IsEulaVisible = true;
        }

        /// <summary>
        /// Returns the service call's task so ProcessNext awaits it, and any exception it throws
        /// reaches that method's catch.
        /// </summary>
        private Task SetTermsOfServiceAgreement()
        {
            var client = new ServiceHelper(SharedData.InstallationManager, SharedData.ApplicationId);
            return client.SetTermsOfServiceAgreement(SharedData.Configuration.SelectedCustomerName,
                new TermsOfServiceAgreementModel
                {
                    ResellerId = "root",
                    Version = SharedData.Configuration.TermsOfService.Version
                });
        }
    }
}
