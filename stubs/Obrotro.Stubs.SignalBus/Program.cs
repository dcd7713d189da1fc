// Stands in for the SignalBus cloud service: connect-url lookup, topic sync and the WebSocket relay.
using System;

namespace Obrotro.Stubs.SignalBus
{
    /// <summary>
    /// dotnet Obrotro.Stubs.SignalBus.dll [--urls http://127.0.0.1:5080] [--SignalBus:AllowAnonymous true]
    /// [--SignalBus:ServiceKeys:NAME BASE64-XML-PUBLIC-KEY]
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            var app = SignalBusStandIn.Build(args, "http://127.0.0.1:5080");
            Console.WriteLine("SignalBus stand-in listening; Ctrl+C stops it.");
            app.App.Run();
        }
    }
}
