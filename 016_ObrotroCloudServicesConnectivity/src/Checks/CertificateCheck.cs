/*
 * Checks that a certificate with a given subject name is in a named LocalMachine store and passes
 * chain verification. ExecuteAsync calls ValidateCertificate, which returns null on success or an
 * error text; null or empty gives a success result, and any text becomes an
 * ExpectationFailureCause. The subject name stands as the result's target, and the fixed label
 * fills both label and name.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Security.Cryptography.X509Certificates;

namespace Obrotro.CloudServices.ConnectivityCheck.Checks
{
    public class CertificateCheck : IConnectivityCheck
    {
        private const string certificateCheckLabel = "Certificate Check";
        private readonly string _subjectName;
        private readonly string _storeName;

        public CertificateCheck(string subjectName, string storeName)
        {
            this._subjectName = subjectName;
            this._storeName = storeName;
        }

        public async Task<ConnectivityCheckResult> ExecuteAsync(CancellationToken cancellationToken)
        {
            // The work runs synchronously, so the returned task is already complete, and the
            // cancellation token is never consulted.
            var failureMessage = await ValidateCertificate(this._subjectName, this._storeName).ConfigureAwait(false);
            if (string.IsNullOrEmpty(failureMessage))
            {
                return ConnectivityCheckResult.Success(this._subjectName, certificateCheckLabel, certificateCheckLabel);
            }
            else
            {
                return ConnectivityCheckResult.Failure(this._subjectName, certificateCheckLabel, certificateCheckLabel, new Causes.ExpectationFailureCause(failureMessage));
            }
        }

        private Task<string> ValidateCertificate(string subjectName, string storeName)
        {
            string error = null;
            using (var certStore = new X509Store(storeName, StoreLocation.LocalMachine))
            {
                try
                {
                    certStore.Open(OpenFlags.ReadOnly);
                    // FindBySubjectName matches on the subject name, and validOnly is false, so
                    // expired or untrusted certificates are still found and then judged by Verify.
                    var certCollection = certStore.Certificates.Find(X509FindType.FindBySubjectName, subjectName, false);

                    if (certCollection.Count == 0)
                    {
                        error = $"Certificate not found in store {storeName}";
                    }
                    else
                    {
                        // Only the first match is verified, even when several certificates match.
                        error = certCollection[0].Verify() ?
                            null : $"Certificate {subjectName} is not valid.";
                    }
                }
                catch (Exception e)
                {
                    // Any exception from Open, Find or Verify lands here and is reported as a
                    // store-opening error.
                    error = $"Could not open certificate store: {e.Message}";
                }
                finally
                {
                    certStore.Close();
                }
                return Task.FromResult(error);
            }
        }
    }
}
