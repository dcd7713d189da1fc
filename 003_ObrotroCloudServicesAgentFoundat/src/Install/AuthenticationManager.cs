/*
 * Decides whether an installer file passes a set of checks on the certificate embedded in its
 * signature. VerifyInstaller loads that certificate and builds its chain without revocation
 * checks, then requires ValidateExtensions and ValidatePublicKeys to both pass. Each failing step
 * logs an error through the injected logger and yields false rather than throwing.
 * ValidateExtensions checks the certificate's usages and subject name against the fixed
 * ProductName, and ValidatePublicKeys compares its key with a caller-supplied list.
 */
namespace Obrotro.CloudServices.AgentFoundation.Common.Install
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Security.Cryptography.X509Certificates;
    using Obrotro.CloudServices.AgentFoundation.Common.Logging;
    using Obrotro.CloudServices.AgentFoundation.Common.Registry;

    public sealed class AuthenticationManager : IAuthenticationManager
    {
        private readonly ILogContext _logger;
        private readonly ISettings _settings;

        /// <summary>
        /// Compared, ignoring case, with the simple name of the certificate's subject.
        /// </summary>
        const string ProductName = "Obrotro Systems, Inc.";
        /// <summary>
        /// Enhanced key usage identifier for code signing, checked in ValidateExtensions.
        /// </summary>
        const string OidValue = "1.3.6.1.5.5.7.3.3";

        public AuthenticationManager(ILogContext logger, ISettings settings)
        {
            this._logger = logger;
            this._settings = settings;
        }

        public bool VerifyInstaller(string fileName, IEnumerable<string> publicKeys)
        {
            try
            {
                // Given a signed file, this constructor extracts the signer's certificate; an
                // unsigned or unreadable file throws CryptographicException, handled below.
                var certificate = new X509Certificate2(fileName);

                // With revocation off, Build's result depends only on chain structure, trust and
                // validity periods.
                var certChain = new X509Chain { ChainPolicy = { RevocationMode = X509RevocationMode.NoCheck } };

                //Building the certificate chain before validation
                if (!certChain.Build(certificate))
                {
                    // The per-element statuses show which link broke, e.g. UntrustedRoot or
                    // NotTimeValid.
                    var message = CreateChainDiagnosticMessage(certChain);

                    this._logger.Log.Error("The Installer does not have a verifiable certificate chain. Certificate chain status:\r\n{0}", message);
                   
                    return false;
                }

                // The && stops early, so the public key is compared only after the extensions
                // pass.
                return ValidateExtensions(fileName, certificate) && this.ValidatePublicKeys(fileName, certificate, publicKeys);
            }
            // if the cert is not valid
            catch (ArgumentException ex)
            {
                this._logger.Log.Error("Unable to verify certificate, the certificate {0} is invalid with error {1}", fileName, ex.Message);
                return false;
            }
                //If Certificate is invalid or Not Signed or from a reliable entity 
            catch (System.Security.Cryptography.CryptographicException ex)
            {
                this._logger.Log.Error("The Installer does not have the valid certificate {0} with error {1}", fileName, ex.Message);
                return false;
            }
            //Uncaught Exception.
            catch (System.Exception ex)
            {
                this._logger.Log.Error("Unable to verify certificate, caught an exception: {0}", ex);
                return false;
            }
       }

        /// <summary>
        /// Create diagnostic message to reason about a broken chain.
        /// </summary>
        /// <param name="chain">Chain associated with the certificate.</param>
        /// <returns>The message.</returns>
        private static string CreateChainDiagnosticMessage(X509Chain chain)
        {
            try
            {
                // A null chain or element collection gives a fixed placeholder instead of an
                // exception.
                if (chain?.ChainElements == null)
                {
                    return "<<No chain available>>";
                }

                // Produces one line per chain element, leaf first, in the form thumbprint =>
                // status,status, e.g. <thumbprint> => UntrustedRoot; an element with no problems
                // shows nothing after the arrow.
                return chain.ChainElements.Cast<X509ChainElement>()
                    .Aggregate(
                        string.Empty,
                        (msg, element) => msg + element.Certificate?.Thumbprint + " => " + string.Join(",", element.ChainElementStatus.Select(status => status.Status)) + Environment.NewLine);
            }
            catch (Exception e)
            {
                // Any error while building the message becomes a placeholder naming only the
                // exception type, so the caller's log call still runs.
                return $"<<Error creating chain diagnostic message ({e.GetType()})>>";
            }
        }

        /// <summary>
        /// Only the first extension of each kind is examined; either the DigitalSignature key usage
        /// or the code-signing enhanced usage is enough to go on to the name check.
        /// </summary>
        public bool ValidateExtensions(string fileName, X509Certificate2 certificate)
        {
            var keyUsageExtension = certificate.Extensions.OfType<X509KeyUsageExtension>().FirstOrDefault();
            var isKeyUsageSupported = keyUsageExtension != null && (keyUsageExtension.KeyUsages & X509KeyUsageFlags.DigitalSignature) != 0;

            // To ensure code signing is suggested by the certificate, we check for the OID : 1.3.6.1.5.5.7.3.3 .
            var enhancedKeyUsageExtension = certificate.Extensions.OfType<X509EnhancedKeyUsageExtension>().FirstOrDefault();
            var isEnhancedKeyUsageSupported = enhancedKeyUsageExtension != null && enhancedKeyUsageExtension.EnhancedKeyUsages.Cast<System.Security.Cryptography.Oid>()
                .Any(oid => oid.Value.Equals(OidValue, StringComparison.OrdinalIgnoreCase));

            // The Enhanced Key Usage extension is always optional and may include some permissions that are also available through the Key Usage extension. To verify whether the certificate can or cannot be used certain ops
            // We check for the Key Usage Extension. 
            if (isKeyUsageSupported | isEnhancedKeyUsageSupported)
            {
                // Passing false selects the subject name rather than the issuer name.
                var productName = certificate.GetNameInfo(X509NameType.SimpleName, false);
                if (productName != null && productName.Equals(ProductName, StringComparison.OrdinalIgnoreCase))
                {
                    this._logger.Log.Information("The Installer has successfully validated the certificate extensions.");
                    return true;
                }

                this._logger.Log.Error("The Installer does not have the valid certificate signed by Obrotro Systems certificate {0}", fileName);
                
                return false;
            }

            // Reached when neither usage test passes; the subject name is then never read.
            this._logger.Log.Error("The installer does not have a valid certificate, the certificate does not support digital signatures.");
            return false;
        }

        /// <summary>
        /// Returns false for an empty list, since Any finds no match.
        /// </summary>
        private bool ValidatePublicKeys(string fileName, X509Certificate2 certificate, IEnumerable<string> publicKeys)
        {
            // BitConverter renders the raw key bytes as uppercase hex pairs joined by hyphens,
            // e.g. bytes 0x30 0x82 become 30-82, so entries in publicKeys must use that format;
            // the comparison ignores case.
            var certificatePublicKey = BitConverter.ToString(certificate.GetPublicKey());

            var isValidCert = publicKeys.Any(pk => pk.Equals(certificatePublicKey, StringComparison.OrdinalIgnoreCase));
            if (!isValidCert)
            {
                this._logger.Log.Error("The Installer does not have the valid public key signed by Obrotro Systems certificate {0}", fileName);
            }

            return isValidCert;
        }
   }
}
