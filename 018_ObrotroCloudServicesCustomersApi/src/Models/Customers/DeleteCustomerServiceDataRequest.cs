namespace Obrotro.CloudServices.Customers.ApiClient.Models.Customers
{
    /// <summary>
    /// Names one service per request; Sample builds a new instance on every access.
    /// </summary>
    public sealed class DeleteCustomerServiceDataRequest
    {
        /// <summary>
        /// Name of the service to delete
        /// </summary>
        public string ServiceName { get; set; }

        /// <summary>
        /// Sample request for documentation purposes.
        /// </summary>
        public static DeleteCustomerServiceDataRequest Sample => new DeleteCustomerServiceDataRequest() { ServiceName = "ServiceA" };
    }
}
