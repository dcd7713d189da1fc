/*
 * Mutable data holder for one customer; MainViewModelSharedData.ConfigurationSettings keeps a list
 * of these in DiscoveredCustomers.
 */
namespace Obrotro.CloudServices.SetupTools.Setup.UI
{
    public sealed class CustomerData
    {
        public string CustomerName { get; set; }

        public string CustomerDisplayName { get; set; }

        public string OrgId { get; set; }

        public string ServiceProfile { get; set; }

        public string Geo { get; set; }

        public bool FullAccess { get; set; }
    }
}
