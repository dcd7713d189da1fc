namespace Obrotro.CloudServices.SetupTools.Setup
{
    /// <summary>
    /// Token model.
    /// </summary>
    public class TokenModel
    {
        /// <summary>
        /// Authorization token.
        /// </summary>
        public string Code { get; set; }

        /// <summary>
        /// Session state from the OIDC.
        /// </summary>
        public string Session_state { get; set; }

        /// <summary>
        /// Holds the state value that comes back with the token, alongside Code and Session_state.
        /// </summary>
        public string State { get; set; }
    }
}
