using System.Collections.Concurrent;

using Obrotro.CloudServices.ServiceRuntime.ApiClient.Security;

namespace Obrotro.CloudServices.AspNetCore.ApiClient
{
  /// <summary>
  ///   A collection of key handler instances indexed by key
  /// </summary>
  internal static class KeyHandler
  {
    private static readonly ConcurrentDictionary<string, CwsServiceKeyHandler> Cache =
      new ConcurrentDictionary<string, CwsServiceKeyHandler>();

    public static CwsServiceKeyHandler GetOrAdd(string key)
    {
      // Under contention the factory may run more than once, but only one handler is kept per key.
      return Cache.GetOrAdd(key, _ => new CwsServiceKeyHandler(key));
    }
  }
}
