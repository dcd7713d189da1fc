/*
 * Plain data holder for one customer entry: identifiers, name, service profile, geo value and a
 * full-access flag, with no behavior.
 */
namespace Obrotro.CloudServices.SetupTools.Setup.UI.Pages.CustomerPage
{
    public sealed class CustomerItem
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string OrgId { get; set; }

        public string ServiceProfile { get; set; }

        public string Geo { get; set; }

        public bool FullAccess { get; set; }
    }
}
