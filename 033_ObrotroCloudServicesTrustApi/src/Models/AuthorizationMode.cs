namespace Obrotro.CloudServices.Trust.Api.Models
{
    /// <summary>
    /// The numeric values are sent over the REST interface; renumbering existing members changes
    /// what the server receives.
    /// </summary>
    public enum AuthorizationMode
    {
        // Order matters (for rest interface)
        BearerToken = 0,
        ServiceKey = 1,
        Both = 2,
        Either = 3,
        /// <summary>
        /// Pinned to int.MaxValue so new modes can be appended without shifting it.
        /// </summary>
        Undefined = int.MaxValue
    }
}
