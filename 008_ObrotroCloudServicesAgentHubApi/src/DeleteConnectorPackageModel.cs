/*
 * Names one connector package to delete by its Name and Version pair, and neither property carries
 * a validation attribute.
 */
namespace Obrotro.CloudServices.AgentHub.Api
{
    public sealed class DeleteConnectorPackageModel
    {
        public string Name { get; set; }

        public string Version { get; set; }

        internal static DeleteConnectorPackageModel Sample
        {
            get
            {
                return new DeleteConnectorPackageModel { Name = "Connector", Version = "1.0.0.0" };
            }
        }
    }
}
