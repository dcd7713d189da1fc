namespace Obrotro.CloudServices.SetupTools.Setup
{
    /// <summary>
    /// Result of retrieving the authorization token.
    /// </summary>
    public enum AuthTokenStatus
    {
        /// <summary>
        /// Successful is 0, so an unset AuthTokenStatus field or a default instance reads as
        /// success.
        /// </summary>
        Successful = 0,
        ServerNotStarted = 1,
        ServerAlreadyRunning = 2,
        BrowserNotOpened = 3,
        BrowserClosed = 4,
        InvalidToken = 5,
        Other = 6,
    }
}
