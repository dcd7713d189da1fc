/*
 * Returns a new Settings, built with two null arguments, on each call through ISettingsFactory.
 */
namespace Obrotro.CloudServices.SetupTools.CustomActions.Utilities
{
  using Obrotro.CloudServices.AgentFoundation.Common.Registry;
  using Obrotro.CloudServices.SetupTools.CustomActions.Interfaces;

  public sealed class SettingsFactory: ISettingsFactory
  {
    public ISettings CreateSettings()
    {
      return new Settings(null, null);
    }
  }
}
