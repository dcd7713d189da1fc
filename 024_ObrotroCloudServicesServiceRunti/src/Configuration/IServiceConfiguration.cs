/*
 * Configuration lookup contract: named settings, optionally from a given section, plus throttle
 * limits, cache and memory caps, polling interval and service name.
 */
using System;

namespace Obrotro.CloudServices.ServiceRuntime.Configuration
{
    public interface IServiceConfiguration
    {
        string GetSetting(string name, string configurationSection = null);
        long GetThrottleMaxRequests();
        long GetServicesThrottleMaxRequests();
        long GetServiceProfilesThrottleMaxRequests();
        TimeSpan GetThrottleTimeSpan();
        int GetThrottleCacheMemoryLimitMegabytes();
        int GetThrottlePhysicalMemoryLimitPercentage();
        TimeSpan GetThrottlePollingInterval();
        string GetServiceName();
    }
}
