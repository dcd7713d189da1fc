/*
 * Collects HTTP header names as string constants so that code reading or writing these headers
 * uses one spelling; because they are const, each value is copied into every assembly that
 * references it.
 */
namespace Obrotro.CloudServices.AspNetCore.Common
{
    public static class CustomHeaderNames
    {
        public const string AspNetMvcVersion = "X-AspNetMvc-Version";
        public const string AspNetVersion = "X-AspNet-Version";
        public const string CanaryCallerIp = "X-Cws-CanaryCallerIP";
        public const string ConsistencyToken = "Obrotro-ConsistencyToken";
        public const string TimeoutHeaderName = "Obrotro-Timeout-ms";
        public const string TransactionId = "X-Cws-TransactionId";
        public const string IsGlobalRequest = "X-Cws-IsGlobalRequest";
        public const string GlobalRequestInjection = "X-Cc-GlobalRequestInjection";
        public const string ProofOfIdentityHeader = "X-CC-POI";
    }
}
