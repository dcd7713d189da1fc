/*
 * Lists connector packages as Items. Sample wraps ConnectorPackageModel.Sample, so each read
 * returns new instances.
 */
using System.Collections.Generic;

namespace Obrotro.CloudServices.AgentHub.Api
{
    public sealed class ConnectorPackagesModel
    {
        public IEnumerable<ConnectorPackageModel> Items { get; set; }

        internal static ConnectorPackagesModel Sample
        {
            get
            {
                return new ConnectorPackagesModel
                {
                    Items = new ConnectorPackageModel[] { ConnectorPackageModel.Sample }
                };
            }
        }
    }
}
