using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Obrotro.Stubs.CloudServices;
using Xunit;

namespace CloudClients.Tests
{
    /// <summary>
    /// One cloud-services stand-in on 127.0.0.1 and a free port for all tests; each test uses its
    /// own base path, so their stored state does not meet. Trust knows the client "agent-7" by the
    /// secret "secret".
    /// </summary>
    public sealed class StandIn : IAsyncLifetime
    {
        private WebApplication _app;

        public Uri BaseAddress { get; private set; }

        public string Url(string path) => new Uri(BaseAddress, path).ToString();

        /// <summary>
        /// Stores a document as the service's own state, the way an operator or another service would.
        /// </summary>
        public async Task Seed(string path, string json)
        {
            using var client = new HttpClient();
            using var response = await client.PutAsync(Url(path), new StringContent(json, Encoding.UTF8, "application/json"));
            response.EnsureSuccessStatusCode();
        }

        public Task InitializeAsync()
        {
            _app = CloudServicesStandIn.Start("http://127.0.0.1:0", "--Trust:Clients:agent-7=secret");
            BaseAddress = CloudServicesStandIn.BaseAddress(_app);
            return Task.CompletedTask;
        }

        public async Task DisposeAsync()
        {
            await _app.StopAsync();
            await _app.DisposeAsync();
        }
    }

    [CollectionDefinition(nameof(StandIn))]
    public sealed class StandInCollection : ICollectionFixture<StandIn>
    {
    }
}
