/*
 * Sends an HTTP request supplied by a subclass and checks the response against an ordered list of
 * expectations, trying up to four times with backoff. The public ExecuteAsync owns a fresh
 * HttpClient for one run. The private overload gives each attempt its own timeout, wraps the
 * response as a CheckableWebResponse and takes the first unmet expectation's cause. A pass returns
 * at once, a cancellation returns a timeout failure at once, and other failures are kept so that
 * the last one is reported.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Obrotro.CloudServices.Agent.Retry;
using Obrotro.CloudServices.ConnectivityCheck.Causes;
using Obrotro.CloudServices.ConnectivityCheck.Expectations;

namespace Obrotro.CloudServices.ConnectivityCheck.Checks
{
    public abstract class ExpectationDrivenConnectivityCheck : IConnectivityCheck
    {

        protected ExpectationDrivenConnectivityCheck(string target, string label, IReadOnlyList<IExpectation> expectations, string name)
            : this(target, label, expectations, DefaultTimeout, name)
        {
        }

        protected ExpectationDrivenConnectivityCheck(string target, string label, IReadOnlyList<IExpectation> expectations, TimeSpan timeout, string name)
        {
            Expectations = expectations;
            Timeout = timeout;
            Target = target;
            Label = label;
            Name = name;
        }

        public IReadOnlyList<IExpectation> Expectations { get; }
        public TimeSpan Timeout { get; }
        protected static readonly TimeSpan DefaultTimeout = TimeSpan.FromSeconds(15);
        public string Target { get; }
        public string Label { get; }
        public string Name { get; }

        public async Task<ConnectivityCheckResult> ExecuteAsync(CancellationToken cancellationToken)
        {
            using (var client = new HttpClient())
            {
                return await ExecuteAsync(client, cancellationToken).ConfigureAwait(false);
            }
        }

        private async Task<ConnectivityCheckResult> ExecuteAsync(HttpClient client, CancellationToken cancellationToken)
        {
            // Built from 500 ms and 5 minutes; each attempt's delay comes from its GetDelay.
            var exponentialDelay = new ExponentialBackoffDelay(TimeSpan.FromMilliseconds(500), TimeSpan.FromMinutes(5));

            ConnectivityCheckResult lastFailure = null;
            for (var attempt = 1; attempt <= 4; attempt++)
            {
                try
                {
                    // Links the caller's token with one that fires after Timeout, so the request
                    // stops at whichever comes first: by default, 15 seconds per attempt.
                    using (var timeout = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken,
                        new CancellationTokenSource(Timeout).Token))
                    {
                        var message = await ExecuteRequestAsync(client, timeout.Token).ConfigureAwait(false);
                        var cause = await CheckExpectation(message).ConfigureAwait(false);

                        if (cause == Cause.Success)
                        {
                            return ConnectivityCheckResult.Success(Target, Label, Name);
                        }

                        lastFailure = ConnectivityCheckResult.Failure(Target, Label, Name, cause);
                    }
                }
                catch (HttpRequestException ex)
                {
                    lastFailure = ConnectivityCheckResult.Failure(Target, Label, Name, new ExceptionFailureCause(ex.UnwrapWebException()));
                }
                catch (TaskCanceledException)
                {
                    return ConnectivityCheckResult.Failure(Target, Label, Name, new TimeoutFailureCause(Timeout));
                }
                catch (Exception ex)
                {
                    lastFailure = ConnectivityCheckResult.Failure(Target, Label, Name, new ExceptionFailureCause(ex));
                }

                // The delay also runs after the fourth failed attempt, and a cancelled caller
                // token here throws out of the method instead of producing a result.
                await Task.Delay(exponentialDelay.GetDelay(attempt), cancellationToken).ConfigureAwait(false);
            }

            // Every iteration either returns or sets lastFailure, so the unknown cause is only a
            // fallback.
            return lastFailure ?? ConnectivityCheckResult.Failure(Target, Label, Name, new UnknownFailureCause());
        }


        protected abstract Task<HttpResponseMessage> ExecuteRequestAsync(HttpClient client, CancellationToken timeout);

        private async Task<Cause> CheckExpectation(HttpResponseMessage message)
        {
            var inspectable = await CheckableWebResponse.CreateAsync(message).ConfigureAwait(false);

            // Select is lazy, so expectations after the first failing one are never evaluated; an
            // empty list yields success.
            return Expectations
                .Select(expect => expect.Match(inspectable))
                .FirstOrDefault(cause => cause != Cause.Success) ?? Cause.Success;
        }
    }
}
