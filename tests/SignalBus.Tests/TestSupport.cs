using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Obrotro.CloudServices.SignalBus.Client;
using Obrotro.CloudServices.SignalBus.Client.Auth;
using Obrotro.Stubs.SignalBus;

namespace SignalBus.Tests
{
    internal static class TestSupport
    {
        /// <summary>
        /// Twenty seconds is the limit for both WaitUntil and the tests' WaitAsync calls.
        /// </summary>
        public static readonly TimeSpan WaitTime = TimeSpan.FromSeconds(20);

        public static Task<SignalBusStandIn> StartAnonymousStandIn()
        {
            return SignalBusStandIn.StartAsync(new Dictionary<string, string> { ["AllowAnonymous"] = "true" });
        }

        public static Uri SocketUri(SignalBusStandIn standIn)
        {
            return new Uri(standIn.BaseAddress.Replace("http://", "ws://") + "/signalbus");
        }

        public static ConnectionParameters Parameters(Uri uri, string @namespace)
        {
            // Each connection built here uses NoAuthentication for "customer1" and a zero
            // TimeSpan.
            return new ConnectionParameters(uri, new NoAuthentication("customer1"), @namespace, TimeSpan.Zero);
        }

        public static async Task WaitUntil(Func<bool> condition)
        {
            // Polls every 50 ms and throws TimeoutException once 20 seconds have passed. A
            // condition that is already true returns without any delay.
            var deadline = DateTime.UtcNow + WaitTime;
            while (!condition())
            {
                if (DateTime.UtcNow > deadline)
                {
                    throw new TimeoutException("The condition was not met in time.");
                }

                await Task.Delay(50);
            }
        }
    }
}
