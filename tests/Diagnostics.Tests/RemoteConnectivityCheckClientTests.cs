/*
 * Hosts an in-process WCF service that implements IConnectivityCheckProvider on a named pipe, then
 * calls it through RemoteConnectivityCheckClient. Before the host opens, the pipe-root environment
 * variable is pointed at a fresh temp folder. The host is closed and the folder deleted
 * afterwards. Provider builds its answer from the request, so the returned description shows that
 * the caller type made the round trip.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.ServiceModel;
using System.Threading.Tasks;
using Obrotro.CloudServices.ConnectivityCheck.Contracts;
using Obrotro.CloudServices.ConnectivityCheck.Contracts.Models;
using Xunit;

namespace Diagnostics.Tests
{
    public class RemoteConnectivityCheckClientTests
    {
        /// <summary>The watchdog side of the contract, answering from what the caller sent.</summary>
        [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
        private sealed class Provider : IConnectivityCheckProvider
        {
            /// <summary>
            /// Copies CallerType into Description, so the test can see what arrived on the service
            /// side.
            /// </summary>
            public Task<List<ConnectivityCheckResultModel>> Check(CreateConnectivityCheckModel model) =>
                Task.FromResult(new List<ConnectivityCheckResultModel>
                {
                    new ConnectivityCheckResultModel { Name = "Blob Storage Connectivity Check", IsSuccess = true, Description = "called by " + model.CallerType }
                });

            /// <summary>
            /// Reports readiness unconditionally.
            /// </summary>
            public Task<bool> AreProvidersReady() => Task.FromResult(true);
        }

        [Fact]
        public async Task Client_calls_the_watchdog_over_its_named_pipe()
        {
            var pipes = Directory.CreateTempSubdirectory("diag-pipes");
            Environment.SetEnvironmentVariable("OBROTRO_PIPE_ROOT", pipes.FullName);
            var host = new ServiceHost(new Provider());
            // The client is created without an address, so this pipe address and binding must
            // match the ones it uses.
            host.AddServiceEndpoint(typeof(IConnectivityCheckProvider), new NetNamedPipeBinding(NetNamedPipeSecurityMode.Transport), "net.pipe://localhost/AgentWatchDog/ConnectivityCheck");
            host.Open();
            try
            {
                using (var client = new RemoteConnectivityCheckClient())
                {
                    Assert.True(await client.AreProvidersReady());
                    // CallerType travels as the enum's name string, here "Manual".
                    var results = await client.Check(new CreateConnectivityCheckModel { CallerType = CallerType.Manual.ToString() });

                    var result = Assert.Single(results);
                    Assert.True(result.IsSuccess);
                    Assert.Equal("called by Manual", result.Description);
                }
            }
            finally
            {
                // Closed in finally so that a failed assertion does not leave the host open or the
                // temp folder behind.
                host.Close();
                pipes.Delete(true);
            }
        }
    }
}
