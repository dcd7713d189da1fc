/*
 * Final fluent step: optional settings return the same step, and an Exponential overload runs the
 * operation with retries, with or without a result and a token.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Obrotro.CloudServices.Agent.Retry
{
	public interface IRetryExecutor
	{
		IRetryExecutor FlowSyncContext();
		IRetryExecutor ImmediateFirstRetry();
		IRetryExecutor ExtraJitter(TimeSpan maxExtra);

		Task<T> Exponential<T>(Func<Task<T>> operation, CancellationToken cancel = default(CancellationToken));
		Task<T> Exponential<T>(Func<CancellationToken, Task<T>> operation, CancellationToken cancel);

		Task Exponential(Func<Task> operation, CancellationToken cancel = default(CancellationToken));
		Task Exponential(Func<CancellationToken, Task> operation, CancellationToken cancel);
	}
}
