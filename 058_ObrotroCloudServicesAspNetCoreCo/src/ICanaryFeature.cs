namespace Obrotro.CloudServices.AspNetCore.Common
{
    /// <summary>
    /// Provides support for deferring operations to a newer service release.
    /// </summary>
    public interface ICanaryFeature
    {
        /// <summary>
        /// Property: Header: X-Forwarded-For
        /// </summary>
        string CallerIp { get; set; }

        /// <summary>
        /// Property: Header: X-Cws-IsCanaried
        /// </summary>
        bool IsCanaried { get; set; }

        /// <summary>
        /// Property: X-Cws-CanaryRequestedUri
        /// </summary>
        string CanaryRequestedUri { get; set; }

        /// <summary>
        /// Property: Header: X-Cws-CanarySignature
        /// </summary>
        string CanarySignature { get; set; }

        /// <summary>
        /// Property: Header: X-Cws-IsCanarySignatureValid
        /// </summary>
        bool IsSignatureValid { get; set; }
    }
}
