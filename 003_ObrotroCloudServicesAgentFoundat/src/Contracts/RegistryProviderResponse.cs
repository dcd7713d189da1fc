/*
 * Carries the outcome of a registry provider operation as a status plus error text.
 */
namespace Obrotro.CloudServices.AgentFoundation.Common.Contracts
{
    public sealed class RegistryProviderResponse
    {
        public RegistryStatus Status { get; set; }
        public string ErrorDetail { get; set; }

        /// <summary>
        /// With no arguments, the response reports RegistryStatus.Changed and empty error text,
        /// never null.
        /// </summary>
        public RegistryProviderResponse()
        {
            Status = RegistryStatus.Changed;
            ErrorDetail = string.Empty;
        }

        public RegistryProviderResponse(RegistryStatus status, string errorDetail)
        {
            Status = status;
            ErrorDetail = errorDetail;
        }
    }
}
