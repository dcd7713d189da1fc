/*
 * Turns a finished CheckBuilder into a runnable check. It hands the builder's target, label,
 * expectations and name to the expectation-driven base class and keeps the builder's request
 * delegate. The base class calls ExecuteRequestAsync to obtain the response.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Obrotro.CloudServices.ConnectivityCheck.Expectations;

namespace Obrotro.CloudServices.ConnectivityCheck.Checks
{
    internal class BuiltExpectationCheck : ExpectationDrivenConnectivityCheck
    {
        internal BuiltExpectationCheck(CheckBuilder builder) : base(builder.Target, builder.Label, builder.Expectations, builder.Name)
        {
            RequestFunc = builder.RequestFunc;
        }

        private Func<HttpClient, string, CancellationToken, Task<HttpResponseMessage>> RequestFunc { get; }

        /// <summary>
        /// Invokes the stored delegate with the shared client, the base class's Target string and
        /// the timeout token.
        /// </summary>
        protected override Task<HttpResponseMessage> ExecuteRequestAsync(HttpClient client, CancellationToken timeout)
        {
            return RequestFunc(client, Target, timeout);
        }
    }
}
