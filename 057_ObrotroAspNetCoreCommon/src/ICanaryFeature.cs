/*
 * Declares a mutable set of canary values, including a signature and a flag that records whether
 * it was judged valid.
 */
namespace Obrotro.AspNetCore.Common
{
    public interface ICanaryFeature
    {
        string CallerIp { get; set; }

        bool IsCanaried { get; set; }

        string CanaryRequestedUri { get; set; }

        string CanarySignature { get; set; }

        bool IsSignatureValid { get; set; }
    }
}
