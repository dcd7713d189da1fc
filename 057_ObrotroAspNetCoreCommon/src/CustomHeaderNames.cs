/*
 * Gathers custom HTTP header names into shared compile-time constants, so that code reading and
 * writing these headers uses the same spelling. Some names use an X- prefix and others an Obrotro-
 * prefix.
 */
namespace Obrotro.AspNetCore.Common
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
