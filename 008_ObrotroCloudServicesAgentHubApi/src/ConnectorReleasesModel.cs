/*
 * Wraps a sequence of connector releases as a single `Items` collection.
 */
namespace Obrotro.CloudServices.AgentHub.Api
{
    using System.Collections.Generic;

    public sealed class ConnectorReleasesModel
    {
        public IEnumerable<ConnectorReleaseModel> Items { get; set; }

        /// <summary>
        /// The example holds exactly one release, built from `ConnectorReleaseModel.Sample`.
        /// </summary>
        internal static ConnectorReleasesModel Sample
            => new ConnectorReleasesModel
            {
                Items = new[] { ConnectorReleaseModel.Sample }
            };
    }
}
