namespace Obrotro.CloudServices.ServiceRuntime.MultiRequest
{
    /// <summary>
    /// Indicates the success policy to evaluate for responses when the multi-request
    /// collection completes or expires.
    /// </summary>
    public enum MultiRequestSuccessPolicy
    {
        /// <summary>
        /// All responses in the request collection must be successful.
        /// </summary>
        All,

        /// <summary>
        /// At least one response in the request collection must be successful.
        /// </summary>
        AtLeastOne
    }
}
