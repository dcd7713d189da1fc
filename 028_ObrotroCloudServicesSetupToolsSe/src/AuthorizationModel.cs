using System;

namespace Obrotro.CloudServices.SetupTools.Setup
{
    /// <summary>
    /// Contains the authorization token and its status. This is received from the authorization token provider.
    /// </summary>
    public class AuthorizationModel : EventArgs
    {
        /// <summary>
        /// Authorization token parsed from the redirect URI.
        /// </summary>
        public string Code { get; set; }

        /// <summary>
        /// Token status whether it is parsed successfully or not.
        /// </summary>
        public AuthTokenStatus Status { get; set; }

        /// <summary>
        /// Constructor to access the instance which contains both authorization token and status.
        /// </summary>
        public AuthorizationModel(string code, AuthTokenStatus status)
        {
            // Both values are stored as given with no check, so Code can be null or empty whatever
            // the Status.
            Code = code;
            Status = status;
        }
    }
}
