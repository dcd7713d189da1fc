namespace Obrotro.CloudServices.Trust.Api.Models
{
    /// <summary>
    /// Model class for posting picked customer token to token exchange endpoint.
    /// </summary>
    public class CustomerPickerModel
    {
        /// <summary>
        /// Gets or sets picked customer token.
        /// </summary>
        public string Token { get; set; }
    }
}
