/*
 * Holds a fixed set of Windows security identifier strings as public constants and gathers all
 * seven into one array, so callers can go over them in a single loop.
 */
namespace Obrotro.CloudServices.MessageBroker.Configuration
{
    public static class AllowProviderSids
    {
        //Security Identifiers of all cloud providers
        public const string ObrotroWorkspaceCloudAgentWatchDogSid = "S-1-5-80-2044117452-4132597275-3030307368-461714285-3285622416";
        public const string ObrotroWorkspaceCloudADProviderSid = "S-1-5-80-3168965621-35047754-3077062600-2537105627-310348851";
        public const string ObrotroWorkspaceCloudAgentDiscoverySid = "S-1-5-80-745108910-1010946451-4017127997-2422976928-173889748";
        public const string ObrotroWorkspaceCloudStaMessagingPluginSid = "S-1-5-80-3063711225-2183122312-2847155748-3923367105-3608353448";
        public const string ObrotroWorkspaceCloudWebRelayProviderSid = "S-1-5-80-211960917-2829524163-147498245-1919137567-1117067147";
        public const string ObrotroWorkspaceObrotroWemMsgSvcSid = "S-1-5-80-179349557-1986263942-1730698917-2180925322-2089485358";
        public const string ObrotroWorkspaceObrotroRemoteHCLServerSid = "S-1-5-80-464004076-679720037-3244114990-3327994722-1923700123";

        /// <summary>
        /// Lists every constant above once, in declaration order. A new SID is only included here
        /// if it is added both as a constant and to this array.
        /// </summary>
        public static readonly string[] All = new[]
        {
                ObrotroWorkspaceCloudAgentWatchDogSid,
                ObrotroWorkspaceCloudADProviderSid,
                ObrotroWorkspaceCloudAgentDiscoverySid,
                ObrotroWorkspaceCloudStaMessagingPluginSid,
                ObrotroWorkspaceCloudWebRelayProviderSid,
                ObrotroWorkspaceObrotroWemMsgSvcSid,
                ObrotroWorkspaceObrotroRemoteHCLServerSid
        };
    }
}
