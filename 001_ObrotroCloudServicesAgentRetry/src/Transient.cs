/*
 * Runs an asynchronous operation, retrying failures as a RetryPolicy allows and waiting its delay
 * between tries. Overloads taking a token-aware operation share the first loop, and those taking a
 * parameterless operation share the last. Attempts count from 1, and cancellation is checked
 * before each try.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Obrotro.CloudServices.Agent.Retry
{
	public static class Transient
	{
		public static async Task RunAsync(Func<CancellationToken, Task> operation, RetryPolicy policy, CancellationToken cancellation, bool flowSyncContext = false)
		{
			if (operation == null) throw new ArgumentNullException(nameof(operation));

			int attempt = 1;
			/* ReSharper disable once LoopVariableIsNeverChangedInsideLoop */
			while (true)
			{
				cancellation.ThrowIfCancellationRequested();

				try
				{
					await operation(cancellation).ConfigureAwait(flowSyncContext);
					break;
				}
				catch (Exception e)
				{
					if (!policy.ShouldRetry(e, attempt)) throw;
				}

				var pause = policy.GetDelay(attempt);
				// A zero delay skips the wait entirely, and a token cancelled during the wait ends
				// the run with a cancellation exception.
				if (pause > TimeSpan.Zero)
					await Task.Delay(policy.GetDelay(attempt), cancellation).ConfigureAwait(flowSyncContext);

				// The count stops at int.MaxValue instead of wrapping negative, so unlimited
				// retries keep passing a positive attempt to the delay algorithm.
				if ((attempt = unchecked(attempt + 1)) < 0) attempt = int.MaxValue;
			}
		}

		public static async Task<TResult> RunAsync<TResult>(Func<CancellationToken, Task<TResult>> operation, RetryPolicy policy, CancellationToken cancellation, bool flowSyncContext = false)
		{
			TResult result = default(TResult);
			// The closure stores the value from the one try that completes, and that value is
			// returned after the loop exits.
			await RunAsync(async cancel => { result = await operation(cancel).ConfigureAwait(flowSyncContext); }, policy, cancellation, flowSyncContext).ConfigureAwait(flowSyncContext);
			return result;
		}

		public static Task RunAsync(Func<Task> action, RetryPolicy policy)
		{
			return RunAsync(action, policy, CancellationToken.None);
		}

		public static Task RunAsync(Func<Task> action, RetryPolicy policy, CancellationToken cancellation)
		{
			// These overloads are adapted into the Func<Task<TResult>> loop below with a dummy
			// result, so they always use ConfigureAwait(false).
			return RunAsync<bool>(
				async () =>
				{
					await action().ConfigureAwait(false);
					return false;
				},
				policy,
				cancellation);
		}

		public static Task<TResult> RunAsync<TResult>(Func<Task<TResult>> action, RetryPolicy policy)
		{
			return RunAsync(action, policy, CancellationToken.None);
		}

		public static async Task<TResult> RunAsync<TResult>(Func<Task<TResult>> action, RetryPolicy policy, CancellationToken cancellation)
		{
			if (action == null) throw new ArgumentNullException(nameof(action));

			int attempt = 1;
			/* ReSharper disable once LoopVariableIsNeverChangedInsideLoop */
			while (true)
			{
				cancellation.ThrowIfCancellationRequested();

				try
				{
					return await action().ConfigureAwait(false);
				}
				catch (Exception e)
				{
					// Retries only when the detector calls the error transient and the policy's
					// limit allows another try.
					if (!policy.Detector.IsTransient(e) || !policy.ShouldRetry(e, attempt)) throw;
				}

				await Task.Delay(policy.DelayAlgorithm.GetDelay(attempt), cancellation).ConfigureAwait(false);
				if ((attempt = unchecked(attempt + 1)) < 0) attempt = int.MaxValue;
			}
		}
	}

}
