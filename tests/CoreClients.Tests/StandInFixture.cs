using System;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Obrotro.Stubs.CloudServices;

namespace CoreClients.Tests
{
    /// <summary>
    /// The local cloud-services stand-in on 127.0.0.1 (a free port), shared by the tests of a class;
    /// Trust knows the client "setup" by the secret "secret".
    /// </summary>
    public sealed class StandInFixture : IDisposable
    {
        private readonly WebApplication _app;

        public StandInFixture()
        {
            _app = CloudServicesStandIn.Start("http://127.0.0.1:0", "--Trust:Clients:setup=secret");
            BaseAddress = CloudServicesStandIn.BaseAddress(_app);
            Store = _app.Services.GetRequiredService<RouteStore>();
        }

        public Uri BaseAddress { get; }

        public RouteStore Store { get; }

        public void Dispose()
        {
            _app.StopAsync().GetAwaiter().GetResult();
            ((IDisposable)_app).Dispose();
        }
    }
}
