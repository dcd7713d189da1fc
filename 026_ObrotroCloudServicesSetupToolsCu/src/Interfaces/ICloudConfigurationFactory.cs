/*
 * Produces cloud configuration objects; ConfigureAgentFoundation accepts an implementation through
 * its constructor.
 */
using System.Diagnostics.Contracts;
using Obrotro.CloudServices.AgentFoundation.OnPremiseCommon;

namespace Obrotro.CloudServices.SetupTools.CustomActions.Interfaces
{
    public interface ICloudConfigurationFactory
    {
        ICloudConfiguration CreateCloudConfiguration();
    }
}
