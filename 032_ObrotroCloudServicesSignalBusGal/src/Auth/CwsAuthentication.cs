using System;
using System.Collections.Generic;
using Obrotro.CloudServices.SignalBus.Client;
using Obrotro.CloudServices.SignalBus.Client.Auth;
using Obrotro.CloudServices.SignalBus.Galnozo.Auth.Internal;

namespace Obrotro.CloudServices.SignalBus.Galnozo.Auth
{
    /// <summary>
    /// Signs each request with a service key for its destination URL: "CWSAuth service=\"key\"",
    /// where the key holds the signature of the URL (with timestamp and nonce for the V2
    /// algorithm), the service name and the instance id.
    /// </summary>
    public sealed class CwsAuthentication : IAuthentication
    {
        private const string AuthorizationHeader = "Authorization";

        private readonly CwsAuthCredentials _credentials;

        public CwsAuthentication(CwsAuthCredentials credentials)
        {
            _credentials = credentials ?? throw new ArgumentNullException(nameof(credentials));
        }

        /// <summary>
        /// A new key is made on every call, so each request carries its own timestamp and nonce.
        /// </summary>
        internal static CwsAuthorizationHeaderDescriptor GetAuthHeader(Uri destination, CwsAuthCredentials credentials)
        {
            if (destination == null)
            {
                throw new ArgumentNullException(nameof(destination));
            }

            if (credentials == null)
            {
                throw new ArgumentNullException(nameof(credentials));
            }

            var keyParameters = credentials.SigningKeyParameters;
            using (var handler = new CwsServiceKeyHandler(keyParameters.SigningKey))
            {
                var serviceKey = handler.CreateKey(new CwsServiceKeyDescriptor
                {
                    ServiceName = keyParameters.ServiceName,
                    InstanceId = keyParameters.InstanceId,
                    TargetUrl = destination.AbsoluteUri,
                    SigningAlgorithm = keyParameters.SigningAlgorithm
                });

                if (serviceKey == null)
                {
                    throw new InvalidOperationException("No service key could be made: the signing key is missing or not valid.");
                }

                return new CwsAuthorizationHeaderDescriptor(null, serviceKey);
            }
        }

        public IDictionary<string, string> CreateHeaders(Uri destination, string messagingNamespace)
        {
            var headers = CreateHeaders(destination);
            headers[SignalBusHeaders.MessagingNamespace] = messagingNamespace;
            return headers;
        }

        public IDictionary<string, string> CreateHeaders(Uri destination)
        {
            return new Dictionary<string, string>
            {
                { AuthorizationHeader, GetAuthHeader(destination, _credentials).ToString() },
                { SignalBusHeaders.Customer, _credentials.Customer }
            };
        }
    }
}
