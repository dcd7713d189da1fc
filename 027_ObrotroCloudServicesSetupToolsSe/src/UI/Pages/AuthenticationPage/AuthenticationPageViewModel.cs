/*
 * Drives the wizard's sign-in page. On selection it reads the authorize address, redirect format
 * and allowed ports from the shared properties and starts the token provider, which reports back
 * through an event. That event is handled on the page's dispatcher: the provider is stopped, the
 * code is exchanged with the trust service for a token, and the token is saved to the shared
 * properties and the configuration. The administrator's customers are then fetched from the core
 * service and the wizard moves on. Any failure shows an error dialog and turns Next into a Retry
 * that starts sign-in again.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using Obrotro.CloudServices.Core.ApiClient;
using Obrotro.CloudServices.ServiceRuntime.ApiClient;
using Obrotro.CloudServices.SetupTools.Setup.AuthTokenProvider;
using Obrotro.CloudServices.SetupTools.Setup.UI.MessageBox;
using Obrotro.CloudServices.SetupTools.Setup.UI.NewUI.AuthPage;
using Obrotro.CloudServices.SetupTools.Setup.UI.Properties;
using Obrotro.CloudServices.SetupTools.UI;
using Obrotro.CloudServices.Trust.Api;
using Obrotro.Presentation.Controls.PropertyEditors;

namespace Obrotro.CloudServices.SetupTools.Setup.UI.Pages.AuthenticationPage
{
    /// <summary>
    /// Sign-in page: opens the browser on the authorization page through the token provider, exchanges the code it gets back
    /// for a token, stores the token for the custom actions and lists the customers of the signed-in administrator.
    /// </summary>
    public sealed class AuthenticationPageViewModel : PageViewModel
    {
        /// <summary>
        /// One provider serves every attempt. It is started on selection or retry, and stopped on
        /// deselection or when a result arrives.
        /// </summary>
        private readonly IAuthorizationTokenProvider _tokenProvider;

        /// <summary>
        /// Taken from the provider right after Start, so the code exchange sends the same redirect
        /// address. It stays null when the provider is not the concrete AuthorizationTokenProvider.
        /// </summary>
        private Uri _redirectUri;

        public AuthenticationPageViewModel(MainViewModelSharedData sharedData)
            : this(sharedData, new AuthorizationTokenProvider())
        {
        }

        public AuthenticationPageViewModel(MainViewModelSharedData sharedData, IAuthorizationTokenProvider tokenProvider)
            : base(sharedData)
        {
            _tokenProvider = tokenProvider;
            // BeginInvoke queues ProcessToken on the page's dispatcher, so it can change wizard
            // state whichever thread raises the event. The event arguments are cast to
            // AuthorizationModel.
            _tokenProvider.OnTokenReceivedEvent += (sender, e) => Dispatcher.BeginInvoke(new Action(() => ProcessToken((AuthorizationModel)e)));

            // Next starts hidden and only appears after a failure. Back and Finish never show, so
            // Cancel is the only way off the page while sign-in runs.
            WizardPage = new WizardPage
            {
                Name = GetType().Name,
                Title = GetType().Name,
                ContentFunc = _ => new AuthPageView { DataContext = this },
                BackButton = { IsEnabled = false, IsVisible = false },
                NextButton =
                {
                    IsEnabled = false,
                    IsVisible = false,
                    Text = Resources.RetryButtonText
                },
                FinishButton = { IsEnabled = false, IsVisible = false },
                CancelButton = { IsEnabled = true, IsVisible = true },
                // Shown until a token is held, and again when the customer page goes back to it.
                UpdateAction = x => x.IsSelectable = string.IsNullOrEmpty(SharedData.Configuration.CasToken) || SharedData.SharedConnectivityData.AuthPage,
                SelectedAction = _ => StartSignIn(),
                DeselectedAction = _ => _tokenProvider.Stop(),
                // Next is the Retry button of a failed sign-in: it starts again instead of leaving the page.
                PreviewNextFunc = _ =>
                {
                    StartSignIn();
                    return false;
                }
            };
        }

        private void StartSignIn()
        {
            // Retry is hidden at the start of every attempt so it cannot be pressed again while
            // one runs; ShowFailure shows it again.
            WizardPage.NextButton.IsEnabled = false;
            WizardPage.NextButton.IsVisible = false;

            try
            {
                var properties = new SharedPropertyManager(SharedData.ApplicationId).Load();
                var redirectUriFormat = properties.GetSharedProperty("DefaultAuthenticationRedirectUrlFormat");
                // A comma list such as "8080, 9090," becomes [8080, 9090]. A non-numeric entry
                // throws FormatException, which lands in the catch below and shows the failure
                // dialog.
                var ports = properties.GetSharedProperty("ValidServerPorts")
                    .Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                    .Select(p => int.Parse(p.Trim(), CultureInfo.InvariantCulture))
                    .ToArray();

                _tokenProvider.Start(GetAuthorizeUriFormat(properties), redirectUriFormat, ports, SharedData.InstallationManager);
                _redirectUri = (_tokenProvider as AuthorizationTokenProvider)?.RedirectUri;
            }
            catch (Exception e)
            {
                SharedData.InstallationManager.Log(LogLevel.Error, "Sign-in could not start: {0}", e.Message);
                ShowFailure();
            }
        }

        /// <summary>
        /// The authorization request, with {0} in place of the redirect address that the token provider fills in.
        /// </summary>
        private static string GetAuthorizeUriFormat(IDictionary<string, string> properties)
        {
            // An address without '?' gets
            // "?response_type=code&client_id=...&scope=...&redirect_uri={0}" appended, and one
            // that has '?' gets '&' instead. Client id and scope are escaped, the address is used
            // as it is, and {0} stays literal because the string is concatenated, not formatted.
            var authorizeUri = properties.GetSharedProperty("AuthorizeUri");
            var separator = authorizeUri.Contains("?") ? "&" : "?";

            return authorizeUri + separator +
                   "response_type=code" +
                   "&client_id=" + Uri.EscapeDataString(properties.GetSharedProperty("ClientId")) +
                   "&scope=" + Uri.EscapeDataString(properties.GetSharedProperty("AuthorizeScope")) +
                   "&redirect_uri={0}";
        }

        private async void ProcessToken(AuthorizationModel authorization)
        {
            // Every result, good or bad, ends the listening attempt; a retry starts a new one.
            _tokenProvider.Stop();

            // A success status without a code is treated as a failure.
            if (authorization.Status != AuthTokenStatus.Successful || string.IsNullOrEmpty(authorization.Code))
            {
                SharedData.InstallationManager.Log(LogLevel.Error, "Sign-in failed: {0}", authorization.Status);
                ShowFailure();
                return;
            }

            try
            {
                // The progress flag brackets the network calls; the catch resets it too.
                WizardPage.IsProgress = true;
                await SignIn(authorization.Code);
                WizardPage.IsProgress = false;

                // With CasToken now set and AuthPage cleared, UpdateAction marks this page not
                // selectable, so it is skipped from here on.
                SharedData.SharedConnectivityData.AuthPage = false;
                SharedData.SharedConnectivityData.CustomerSelect = true;
                await WizardPage.NextButton.Execute();
            }
            catch (Exception e)
            {
                WizardPage.IsProgress = false;
                SharedData.InstallationManager.Log(LogLevel.Error, "Sign-in failed: {0}", e.Message);
                ShowFailure();
            }
        }

        /// <summary>
        /// Exchanges the authorization code for a token, which the custom actions read from the shared properties, and lists
        /// the customers that the signed-in administrator manages.
        /// </summary>
        private async Task SignIn(string code)
        {
            // Loaded afresh, so the save below writes back the stored properties with the two
            // token entries added.
            var sharedPropertyManager = new SharedPropertyManager(SharedData.ApplicationId);
            var properties = sharedPropertyManager.Load();
            var serviceAddressFormat = properties.GetSharedProperty("ServiceAddressFormat");

            // The trust address comes from the service address format, with "trust" in place of
            // "service" and the path "root". No bearer token is sent, since this call obtains one.
            using (var trustClient = new TrustClient(CwsDefaults.GenerateServiceUri(serviceAddressFormat, "trust", null, properties), new RequestSettings()))
            {
                // ConfigureAwait(true) keeps the continuations on the dispatcher thread, which
                // then changes the configuration and the wizard page.
                var token = await trustClient.ExchangeAuthorizationCode(code, _redirectUri, properties.GetSharedProperty("ClientId")).ConfigureAwait(true);

                // The token is saved before the customers are fetched. If the lookup fails, the
                // token stays stored and CasToken stays set, while the page shows the failure
                // dialog.
                properties["CwsToken"] = token.Token;
                properties["CwsTokenPrincipal"] = token.Principal;
                sharedPropertyManager.Save(properties);
                SharedData.Configuration.CasToken = token.Token;

                // The core client is authenticated with the new token and is released before the
                // trust client.
                using (var coreClient = new CoreClient(CwsDefaults.GenerateServiceUri(serviceAddressFormat, "core", null, properties), new RequestSettings { BearerToken = token.Token }))
                {
                    var principalCustomers = await coreClient.GetPrincipalCustomersAsync(token.Subject).ConfigureAwait(true);

                    // A null response or a null list gives an empty list, never null.
                    SharedData.Configuration.DiscoveredCustomers = (principalCustomers?.Customers ?? Enumerable.Empty<Core.ApiClient.Models.Administrators.AdministratorPrincipalCustomer>())
                        .Select(c => new CustomerData
                        {
                            CustomerName = c.CustomerId,
                            CustomerDisplayName = c.Name,
                            OrgId = c.OrgId,
                            Geo = c.Geo,
                            // The principal administers every customer in this list.
                            FullAccess = true
                        })
                        .ToList();
                }
            }
        }

        private void ShowFailure()
        {
            SharedData.DialogHost.ShowDialog(new SetupDialogWindowModel
            {
                Caption = Resources.AuthenticationPage_AuthenticationError,
                Text = Resources.AuthenticationPage_ErrorMessage,
                Icon = MessageDialogIcon.Error,
                Buttons = MessageDialogButton.Ok
            });

            // Shows Next again with its Retry text, so PreviewNextFunc can start another attempt.
            WizardPage.NextButton.IsEnabled = true;
            WizardPage.NextButton.IsVisible = true;
        }
    }
}
