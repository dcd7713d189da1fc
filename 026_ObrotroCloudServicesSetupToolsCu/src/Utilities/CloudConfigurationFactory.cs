/*
 * Returns a new CloudConfiguration, built with two null arguments, on each call; ActionBase
 * disposes it with using after reading the signing key.
 */
namespace Obrotro.CloudServices.SetupTools.CustomActions.Utilities
{
  using Obrotro.CloudServices.AgentFoundation.Common.Registry;
  using Obrotro.CloudServices.AgentFoundation.OnPremiseCommon;
  using Obrotro.CloudServices.SetupTools.CustomActions.Interfaces;

  public sealed class CloudConfigurationFactory: ICloudConfigurationFactory
    {
      public ICloudConfiguration CreateCloudConfiguration()
      {
        return new CloudConfiguration(null, null);
      }
    }
}
