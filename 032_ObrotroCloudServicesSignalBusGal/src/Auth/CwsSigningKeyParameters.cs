using System;

namespace Obrotro.CloudServices.SignalBus.Galnozo.Auth
{
    /// <summary>
    /// Signing key parameters for CWS authentication header
    /// </summary>
    public sealed class CwsSigningKeyParameters
    {
        /// <summary>
        /// Every constructor routes here, so this field is never null after construction.
        /// </summary>
        private readonly ISigningKeyProvider _signingKeyProvider;

        /// <summary>
        /// Parameterized constructor
        /// </summary>
        /// <param name="serviceName">Name of the service</param>
        /// <param name="instanceId">Instance ID (optional)</param>
        /// <param name="signingKey">Signing key</param>
        public CwsSigningKeyParameters(
            string serviceName,
            string instanceId,
            string signingKey)
            : this(serviceName, instanceId, signingKey, (string)null)
        {
        }

        /// <summary>
        /// Parameterized constructor
        /// </summary>
        /// <param name="serviceName">Name of the service</param>
        /// <param name="instanceId">Instance ID (optional)</param>
        /// <param name="signingKey">Signing key</param>
        /// <param name="signingAlgorithm">Signing algorithm</param>
        public CwsSigningKeyParameters(
            string serviceName,
            string instanceId,
            string signingKey,
            string signingAlgorithm)
            : this(serviceName, instanceId, () => signingKey, signingAlgorithm)
        {
        }

        /// <summary>
        /// Parameterized constructor
        /// </summary>
        /// <param name="serviceName">Name of the service</param>
        /// <param name="instanceId">Instance ID (optional)</param>
        /// <param name="signingKeyProvider">Signing key provider</param>
        public CwsSigningKeyParameters(
            string serviceName,
            string instanceId,
            Func<string> signingKeyProvider)
            : this(serviceName, instanceId, signingKeyProvider, (string)null)
        {
        }

        /// <summary>
        /// Parameterized constructor
        /// </summary>
        /// <param name="serviceName">Name of the service</param>
        /// <param name="instanceId">Instance ID (optional)</param>
        /// <param name="signingKeyProvider">Signing key provider</param>
        /// <param name="signingAlgorithm">Signing algorithm</param>
        public CwsSigningKeyParameters(
            string serviceName,
            string instanceId,
            Func<string> signingKeyProvider,
            string signingAlgorithm)
            : this(
                  serviceName,
                  instanceId,
                  DelegatingSigningKeyProvider.Wrap(signingKeyProvider),
                  signingAlgorithm)
        {
        }

        /// <summary>
        /// Parameterized constructor
        /// </summary>
        /// <param name="serviceName">Name of the service</param>
        /// <param name="instanceId">Instance ID (optional)</param>
        /// <param name="signingKeyProvider">Signing key provider</param>
        public CwsSigningKeyParameters(
            string serviceName,
            string instanceId,
            ISigningKeyProvider signingKeyProvider)
            : this(
                  serviceName,
                  instanceId,
                  signingKeyProvider,
                  (string)null)
        {
        }

        /// <summary>
        /// Parameterized constructor
        /// </summary>
        /// <param name="serviceName">Name of the service</param>
        /// <param name="instanceId">Instance ID (optional)</param>
        /// <param name="signingKeyProvider">Signing key provider</param>
        /// <param name="signingAlgorithm">Signing algorithm</param>
        public CwsSigningKeyParameters(
            string serviceName,
            string instanceId,
            ISigningKeyProvider signingKeyProvider,
            string signingAlgorithm)
        {
            // Both the string and the Func overloads end up here; a null Func is rejected earlier,
            // in DelegatingSigningKeyProvider.
            if (signingKeyProvider == null)
            {
                throw new ArgumentNullException("signingKeyProvider");
            }

            // A null algorithm is allowed and stored as null; an invalid non-null name throws.
            if (signingAlgorithm != null)
            {
                if (!CwsSigningAlgorithm.IsValid(signingAlgorithm))
                {
                    throw new ArgumentException("signingAlgorithm");
                }
            }

            ServiceName = serviceName;
            InstanceId = instanceId;
            // The null is kept here and not replaced by a default version, so readers of this
            // property must handle null.
            SigningAlgorithm = signingAlgorithm;
            // The key is not read here; it is fetched anew on every SigningKey access, so a
            // rotating provider is picked up.
            _signingKeyProvider = signingKeyProvider;
        }

        /// <summary>
        /// Service name without scopes.
        /// </summary>
        public string ServiceName { get; }

        /// <summary>
        /// InstanceId
        /// </summary>
        public string InstanceId { get; }

        /// <summary>
        /// Signing key of the service #1.
        /// </summary>
        public string SigningKey => _signingKeyProvider?.GetSigningKey();

        /// <summary>
        /// Signing algorithm.
        /// </summary>
        public string SigningAlgorithm { get; }
    }
}
