/*
 * Per-call settings read by MultiRequestClient: by default no extra accepted status codes, three
 * retries, two requests at a time, and five seconds for all attempts to one target together.
 */
using System;
using System.Net;

namespace Obrotro.CloudServices.ServiceRuntime.MultiRequest
{
    public sealed class MultiRequestOptions
    {
        public HttpStatusCode[] IgnoreStatusCodes { get; set; } = new HttpStatusCode[] { };
        public MultiRequestSuccessPolicy SuccessPolicy { get; set; }
        public int MaxRetryCount { get; set; } = 3;
        public int MaxParallelism { get; set; } = 2;
        public TimeSpan Timeout { get; set; } = TimeSpan.FromSeconds(5);
    }
}
