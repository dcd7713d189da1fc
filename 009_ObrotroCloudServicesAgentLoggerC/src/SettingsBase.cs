using System;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Obrotro.CloudServices.AgentFoundation.Common.Logging;
using Obrotro.CloudServices.AgentFoundation.Common.Registry;
using Obrotro.CloudServices.AgentFoundation.Common.UpdatingCache;

namespace Obrotro.CloudServices.AgentLogger.Common;

/// <summary>
/// Registry settings plus this machine's FQDN and IPv4 address. The two machine values live in the updating cache
/// under SettingNames.Fqdn and SettingNames.Ip; StartAsync fetches them, and the cache's polling fetches them again
/// once they expire, or on the next poll after a failed fetch. Before StartAsync they read as null.
/// </summary>
public abstract class SettingsBase : ICommonSettingsWithCache
{
    /// <summary>
    /// How long a fetched machine value is kept before it is fetched again.
    /// </summary>
    private static readonly TimeSpan Expiration = TimeSpan.FromMinutes(60);

    private readonly ILogContext _logContext;
    private readonly IUpdatingCache<Enum, Setting> _updatingCache;

    protected SettingsBase(ILogContext logContext, IUpdatingCache<Enum, Setting> updatingCache, ISettings registrySettings)
    {
        _logContext = logContext;
        _updatingCache = updatingCache;
        RegistrySettings = registrySettings;
    }

    public ISettings RegistrySettings { get; }

    public string Fqdn => GetValue(SettingNames.Fqdn) as string;

    public IPAddress Ip => GetValue(SettingNames.Ip) as IPAddress;

    /// <summary>
    /// Adds the machine values to the cache and fetches them once, so they can be read when this completes.
    /// </summary>
    public async Task StartAsync(CancellationToken cancellation)
    {
        var items = new[]
        {
            CreateCacheItem(SettingNames.Fqdn, GetFqdn),
            CreateCacheItem(SettingNames.Ip, GetIp)
        };

        foreach (var item in items)
        {
            if (_updatingCache.TryAdd(item))
            {
                await item.UpdateAsync(cancellation).ConfigureAwait(false);
            }
        }
    }

    private object GetValue(SettingNames name)
    {
        return _updatingCache.TryGetValue(name, out var setting) ? setting?.Value : null;
    }

    private static UpdatingCacheItem<Enum, Setting> CreateCacheItem(SettingNames name, Func<object> fetch)
    {
        return new UpdatingCacheItem<Enum, Setting>(name, null, new UpdatingCacheItemSettings<Enum, Setting>
        {
            // A value that is still null (fetch failed) never counts as valid, so it is fetched on every poll.
            ValidateAsyncDelegate = (key, setting, cancellation) =>
                Task.FromResult(setting?.Value != null && setting.ExpirationDateTime > DateTime.UtcNow),
            UpdateAsyncDelegate = (key, setting, cancellation) =>
            {
                var value = fetch();
                return Task.FromResult(Tuple.Create(value != null, new Setting { Value = value, ExpirationDateTime = DateTime.UtcNow + Expiration }));
            }
        });
    }

    /// <summary>
    /// Host name with the domain appended, e.g. "srv01" in "corp.local" gives "srv01.corp.local"; null on failure.
    /// </summary>
    private object GetFqdn()
    {
        try
        {
            var hostDomain = IPGlobalProperties.GetIPGlobalProperties().DomainName;
            var hostName = Dns.GetHostName();
            if (!string.IsNullOrEmpty(hostDomain) && !hostName.EndsWith(hostDomain, StringComparison.OrdinalIgnoreCase))
            {
                hostName += '.' + hostDomain;
            }

            _logContext?.Log.Information("Fqdn : " + hostName);
            return hostName;
        }
        catch (Exception ex)
        {
            _logContext?.Log.Error("Getting Fqdn failed: " + ex.Message + ".");
            return null;
        }
    }

    /// <summary>
    /// The first IPv4 address of this host; null when it has none or on failure.
    /// </summary>
    private object GetIp()
    {
        try
        {
            var ipAddress = Dns.GetHostEntry(Dns.GetHostName()).AddressList.FirstOrDefault(ip => ip.AddressFamily == AddressFamily.InterNetwork);
            _logContext?.Log.Information($"Ip : {ipAddress}");
            return ipAddress;
        }
        catch (Exception ex)
        {
            _logContext?.Log.Error($"Getting Ip failed: {ex}.");
            return null;
        }
    }
}
