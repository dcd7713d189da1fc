/*
 * Flags that tune a customer deletion; each defaults to false, so a new instance asks for none of
 * them. Sample builds a fresh instance with every flag false on each read.
 */
namespace Obrotro.CloudServices.Customers.ApiClient.Models.Customers
{
    public sealed class CustomerDeleteOptions
    {
        public bool Force { get; set; } = false;

        public bool LocalOnly { get; set; } = false;

        public bool LogOnly { get; set; } = false;

        public bool OnboardingFailed { get; set; } = false;

        /// <summary>
        /// Sample delete options for documentation purposes.
        /// </summary>
        public static CustomerDeleteOptions Sample => new()
        {
            Force = false,
            LocalOnly = false,
            LogOnly = false,
            OnboardingFailed = false
        };
    }
}
