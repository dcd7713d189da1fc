/*
 * Runs the agent's secret, bootstrap, recovery-command and registry clients against a ServiceHost
 * opened in the test process on the named-pipe address that each client dials. Each test checks
 * what crosses the pipe: a transaction id, a typed fault, an async result, a registry path split
 * into hive and subkey, or a refusal by an authorization manager. Host opens the service before
 * the client calls it. Each test closes the host in finally, because the registry tests open the
 * same address one after the other.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.ServiceModel.Security;
using System.Threading.Tasks;
using Microsoft.Win32;
using Obrotro.CloudServices.AgentFoundation.Common.Clients;
using Obrotro.CloudServices.AgentFoundation.Common.Contracts;
using Obrotro.CloudServices.AgentFoundation.Common.Logging;
using Obrotro.CloudServices.AgentFoundation.Common.Models;
using Xunit;

namespace AgentFoundation.Tests
{
    /// <summary>The agent's WCF clients calling a ServiceHost on their net.pipe addresses.</summary>
    public class WcfClientTests
    {
        private static ServiceHost Host<TContract>(object service, string path, ServiceAuthorizationManager manager = null)
        {
            var host = new ServiceHost(service);
            // A ServiceHost built from an object instance opens only when the instance mode is
            // Single, so setting it here means the provider classes need no ServiceBehavior
            // attribute of their own.
            host.Description.Behaviors.Find<ServiceBehaviorAttribute>().InstanceContextMode = InstanceContextMode.Single;
            // Only the authorization test passes a manager; the other tests pass the default null.
            host.Authorization.ServiceAuthorizationManager = manager;
            host.AddServiceEndpoint(typeof(TContract), new NetNamedPipeBinding(NetNamedPipeSecurityMode.Transport), new Uri("net.pipe://localhost" + path));
            host.Open();
            return host;
        }

        /// <summary>
        /// It starts a transaction from its own, fresh log context, so the returned id can equal
        /// the caller's only if that id travelled with the message.
        /// </summary>
        private sealed class SecretProvider : ISecretProvider
        {
            private readonly ILogContext _log = new TestLogContext();

            // Answers with the transaction the request carried in.
            public string GetSigningKey()
            {
                using var transaction = _log.Transaction.Start();
                return transaction.Id;
            }
        }

        [Fact]
        public void SecretClient_CallsService_WithCallersTransactionId()
        {
            var log = new TestLogContext();
            var host = Host<ISecretProvider>(new SecretProvider(), "/AgentSystem/Secret");
            try
            {
                using var transaction = log.Transaction.Start("transaction-42");
                // The client is created inside the caller's transaction and disposed before it, so
                // the transaction is open for the whole call.
                using var client = new SecretClient(log);

                Assert.Equal("transaction-42", client.GetSigningKey());
            }
            finally
            {
                host.Close();
            }
        }

        /// <summary>
        /// Every call faults, so the test sees only whether the typed detail and its message
        /// survive the pipe.
        /// </summary>
        private sealed class BootstrapProvider : IBootstrapProvider
        {
            public void SetSigningKey(string signingKey)
            {
                throw new FaultException<BootstrapProviderFault>(new BootstrapProviderFault("Signing Key already exists."));
            }
        }

        [Fact]
        public void BootstrapClient_ServiceFault_ReachesCallerWithDetail()
        {
            var host = Host<IBootstrapProvider>(new BootstrapProvider(), "/AgentSystem/Bootstrap");
            try
            {
                // The client gets a null log context, so the fault reaches the caller with no
                // logger present.
                var client = new BootstrapClient(null);

                var fault = Assert.Throws<FaultException<BootstrapProviderFault>>(() => client.SetSigningKey("key"));
                Assert.Equal("Signing Key already exists.", fault.Detail.Message);
                client.Dispose();
            }
            finally
            {
                host.Close();
            }
        }

        private sealed class RecoveryProvider : IRecoveryCmdProvider
        {
            /// <summary>
            /// Doubling the seconds lets the test tell a real answer (5 gives 10) from a default
            /// return value.
            /// </summary>
            public int RestartCommand(string message, int secondsBeforeRestart) => secondsBeforeRestart * 2;

            public async Task<RecreateServiceHostResult> RecreateServiceHost(string servicePath)
            {
                // Yielding makes the task finish asynchronously, so the client's awaited path is
                // the one exercised.
                await Task.Yield();
                return new RecreateServiceHostResult { ServicePath = servicePath };
            }
        }

        [Fact]
        public async Task RecoveryCmdClient_AfterEndpointNotFound_ReachesServiceOnceItListens()
        {
            using var client = new RecoveryCmdClient(new TestLogContext());
            // No host is listening yet, so this call fails. The same client is then reused once
            // the host opens, which shows that one failed connection does not leave it unusable.
            Assert.Throws<EndpointNotFoundException>(() => client.RestartCommand("restart", 5));

            var host = Host<IRecoveryCmdProvider>(new RecoveryProvider(), "/AgentSystem/RecoveryCmd");
            try
            {
                Assert.Equal(10, client.RestartCommand("restart", 5));
                Assert.Equal("AgentSystem/Secret", (await client.RecreateServiceHost("AgentSystem/Secret")).ServicePath);
            }
            finally
            {
                host.Close();
            }
        }

        /// <summary>
        /// Only CreateRegistryKey is meant to be reached. The other operations throw, so an
        /// unexpected call surfaces as a failure.
        /// </summary>
        private sealed class RegistryProvider : IRegistryProvider
        {
            public string LastCall { get; private set; }

            public RegistryProviderResponse CreateRegistryKey(RegistryHive hive, string subKey)
            {
                LastCall = $"{hive}|{subKey}";
                return new RegistryProviderResponse();
            }

            public RegistryProviderResponse SetRegistryKeyValue(RegistryHive hive, string subKey, string valueName, RegistryValueKind valueType, string value)
                => throw new InvalidOperationException("not expected");

            public RegistryProviderResponse DeleteRegistryKey(RegistryHive hive, string subKey) => throw new InvalidOperationException("not expected");

            public RegistryProviderResponse DeleteRegistryValue(RegistryHive hive, string subKey, string valueName) => throw new InvalidOperationException("not expected");
        }

        [Fact]
        public void RegistryClient_SendsHiveAndSubKeyParsedFromPath()
        {
            var provider = new RegistryProvider();
            var host = Host<IRegistryProvider>(provider, "/AgentSystem/Registry");
            try
            {
                using var client = new RegistryClient(new TestLogContext());

                // "HKLM:Software:Obrotro" reaches the service as hive LocalMachine and subkey
                // "\Software\Obrotro": the first part picks the hive and each later colon becomes
                // a backslash, leading one included.
                Assert.Equal(RegistryStatus.Changed, client.CreateRegistryKey("HKLM:Software:Obrotro").Status);
                Assert.Equal(@"LocalMachine|\Software\Obrotro", provider.LastCall);

                // An unknown hive is refused before anything is sent.
                var response = client.SetRegistryKeyValue("bogus:Software", "Name", RegistryValueType.String, "x");
                // The provider would throw on SetRegistryKeyValue, so an Error status with this
                // detail can only come from the client.
                Assert.Equal(RegistryStatus.Error, response.Status);
                Assert.Contains("Unsupported Hive: bogus", response.ErrorDetail);
            }
            finally
            {
                host.Close();
            }
        }

        [Fact]
        public void CustomAuthorizationManager_DeniesCallerWithoutAllowedOperationClaim()
        {
            var log = new TestLogContext();
            // This is the same provider as the registry test, so the denial comes from the manager
            // alone. The test reads the manager's reason from the shared log: the dispatch path
            // followed by the operation name.
            var host = Host<IRegistryProvider>(new RegistryProvider(), "/AgentSystem/Registry", new CustomAuthorizationManager(log));
            try
            {
                using var client = new RegistryClient(log);

                Assert.Throws<SecurityAccessDeniedException>(() => client.CreateRegistryKey("HKLM:Software:Obrotro"));
                Assert.Contains(log.Lines, line => line.Contains("Not Authorized: dispatchEndpoint = /AgentSystem/Registry/CreateRegistryKey."));
            }
            finally
            {
                host.Close();
            }
        }
    }
}
