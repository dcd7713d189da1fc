using System;

namespace Obrotro.CloudServices.SignalBus.Galnozo.Auth
{
    /// <summary>
    /// The customer a service acts for and the key parameters it signs its requests with.
    /// </summary>
    public sealed class CwsAuthCredentials
    {
        public CwsAuthCredentials(string customer, CwsSigningKeyParameters signingKeyParameters)
        {
            Customer = customer;
            SigningKeyParameters = signingKeyParameters ?? throw new ArgumentNullException(nameof(signingKeyParameters));
        }

        public string Customer { get; }

        public CwsSigningKeyParameters SigningKeyParameters { get; }
    }
}
