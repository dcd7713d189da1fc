namespace Obrotro.IdentityManagement.Client
{
    /// <summary>
    /// Values a client needs to reach the service: the client ID and secret used to get a token,
    /// and the base address requests go to.
    /// </summary>
    public interface IIdentityManagementClientSettings
    {
        /// <summary>
        /// Client authorized to get the token.
        /// </summary>
        string ClientId { get; }

        /// <summary>
        /// client secret that has access to IS_token Endpoint
        /// </summary>
        string ClientSecret { get; }

        /// <summary>
        /// ServiceUrl is the base url from which the
        /// IdentityManagement resources request has to be posted.
        /// Will be used by the clients to access the IdentityManagement service
        /// </summary>
        string ServiceUrl { get; }
    }
}
