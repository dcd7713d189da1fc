namespace Obrotro.CloudServices.Core.ApiClient.Models
{
    /// <summary>
    /// Wrapper for an HTTP response, including headers.
    /// </summary>
    /// <typeparam name="TResponse"></typeparam>
    public class ExtendedResponse<TResponse>
    {
        /// <summary>
        /// Deserialized response body
        /// </summary>
        public TResponse Response { get; set; }

        /// <summary>
        /// Session Consistency Token HTTP response header
        /// </summary>
        public string SessionConsistencyToken { get; set; }
    }
}
