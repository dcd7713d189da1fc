using Obrotro.CloudServices.SetupTools.Setup.MetaInstaller;

namespace Obrotro.CloudServices.SetupTools.Setup
{
    /// <summary>
    /// Authorization token provider interface to manage the cloud login redirect URI and parse the authorization token.
    /// </summary>
    public interface IAuthorizationTokenProvider
    {
        /// <summary>
        /// Event handler for the authorization token.
        /// </summary>
        event TokenReceivedEventHandler OnTokenReceivedEvent;

        /// <summary>
        /// Start the token provider.
        /// </summary>
        /// <param name="authUriFormat">Formatting pattern to get the cloud login URI for specific identity provider</param>
        /// <param name="redirectUri">Redirect URI on the same machine for which the token to be parsed</param>
        /// <param name="availablePorts">Available ports on the machine from which it can the redirect URI can be exposed on the local machine.</param>
        /// <param name="logger">Logs the exceptions that occurred during the operation.</param>
        void Start(string authUriFormat, string redirectUri, int[] availablePorts, IInstallationManagerDiagnostics logger);

        /// <summary>
        /// Stop the parsing, close the redirect URI.
        /// </summary>
        void Stop();

        /// <summary>
        /// Set the token to trigger the event from external source.
        /// </summary>
        /// <param name="token">Token instance of the <see cref="TokenModel"/></param>
        void SetToken(TokenModel token);
    }
}
