using System;
using System.Linq;
using Obrotro.CloudServices.SetupTools.Setup.AuthTokenProvider.Agents.OwinWebApp;
using Obrotro.CloudServices.SetupTools.Setup.AuthTokenProvider.Agents.WebBrowser;
using Obrotro.CloudServices.SetupTools.Setup.AuthTokenProvider.Environment;
using Obrotro.CloudServices.SetupTools.Setup.MetaInstaller;

namespace Obrotro.CloudServices.SetupTools.Setup.AuthTokenProvider
{
    /// <summary>
    ///     Signs in through the system browser: listens for the sign-in redirect on a local port, opens the browser on the
    ///     authorization page and raises <see cref="OnTokenReceivedEvent"/> with the code from the redirect, or with the
    ///     status that stopped it.
    /// </summary>
    public sealed class AuthorizationTokenProvider : IAuthorizationTokenProvider, IDisposable
    {
        private LocalOwinWebApp _webApp;

        private WinWebBrowser _webBrowser;

        public AuthorizationTokenProvider()
        {
            AsyncAuthEnvironment.Instance.OnTokenReceivedEvent += OnEnvironmentTokenReceived;
        }

        public event TokenReceivedEventHandler OnTokenReceivedEvent;

        /// <summary>
        ///     The redirect address that the local web app listens on, once started.
        /// </summary>
        public Uri RedirectUri => _webApp?.ResultsPageUri;

        public void Start(string authUriFormat, string redirectUri, int[] availablePorts, IInstallationManagerDiagnostics logger)
        {
            Stop();

            _webApp = new LocalOwinWebApp(redirectUri, availablePorts ?? Array.Empty<int>(), logger);

            if (_webApp.Status != AuthTokenStatus.Successful)
            {
                AsyncAuthEnvironment.Instance.TriggerTokenReceivedEvent(this, new AuthorizationModel(null, _webApp.Status));
                return;
            }

            _webBrowser = new WinWebBrowser(authUriFormat, _webApp.ResultsPageUri, logger);
        }

        public void Stop()
        {
            _webBrowser?.Dispose();
            _webBrowser = null;
            _webApp?.Dispose();
            _webApp = null;
        }

        public void SetToken(TokenModel token)
        {
            AsyncAuthEnvironment.Instance.SetToken(token);
        }

        public void Dispose()
        {
            AsyncAuthEnvironment.Instance.OnTokenReceivedEvent -= OnEnvironmentTokenReceived;
            Stop();
        }

        private void OnEnvironmentTokenReceived(object sender, EventArgs e)
        {
            OnTokenReceivedEvent?.Invoke(this, e);
        }
    }
}
