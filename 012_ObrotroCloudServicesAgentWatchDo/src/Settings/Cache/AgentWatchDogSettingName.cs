/*
 * Keys and outcome states for the settings cache. ValueState marks a cached value as good, failed
 * or to be cleared; AgentWatchDogSettingNames names the settings that are cached.
 */
using Obrotro.CloudServices.AgentWatchDog.Factories;
using Obrotro.CloudServices.AgentWatchDog.Settings;
using Obrotro.CloudServices.AgentWatchDog.Tools;

namespace Obrotro.CloudServices.AgentWatchDog.Settings.Cache
{
    internal enum ValueState
    {
        Ok,
        Error,
        ClearCache
    }

    public enum AgentWatchDogSettingNames
    {
        MessagingAddress,
        ResourceLocationId,
        LogQueue,
        Fqdn,
        Ip,
        AgentProcessList
    }
}
