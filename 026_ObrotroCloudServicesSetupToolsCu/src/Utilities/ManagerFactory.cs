/*
 * Creates, on each call, a SharedPropertyManager for an application id or a ServiceManager writing
 * to a given log; ActionBase builds one lazily when none was assigned.
 */
namespace Obrotro.CloudServices.SetupTools.CustomActions.Utilities
{
  using Obrotro.CloudServices.SetupTools.CustomActions.Core;
  using Obrotro.CloudServices.SetupTools.CustomActions.Interfaces;

  public sealed class ManagerFactory: IManagerFactory
  {
    public ISharedPropertyManager CreateSharedPropertyManager(string applicationId)
    {
      return new SharedPropertyManager(applicationId);
    }

    public IServiceManager CreateServiceManager(ILog log)
    {
      return new ServiceManager(log);
    }
  }
}
