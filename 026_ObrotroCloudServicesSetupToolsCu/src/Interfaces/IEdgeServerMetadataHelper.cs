/*
 * Supplies the machine FQDN and Windows SID placed in the edge server registration.
 */
using System.Diagnostics.CodeAnalysis;

namespace Obrotro.CloudServices.SetupTools.CustomActions.Interfaces
{
    public interface IEdgeServerMetadataHelper
    {
        string GetFqdn(ILog logger);

        string GetWindowsSid();
    }
}
