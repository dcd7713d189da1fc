/*
 * Builds and runs an exponential retry through a fluent chain: Retry.OnTransient, then Tries or
 * Indefinitely, then IntervalOf, then optional flags, then an Exponential call. One object
 * implements all three step interfaces and returns itself, so each interface limits which call may
 * come next while every setting lands in shared fields. Each Exponential call builds a fresh delay
 * chain from those fields and passes it, with the detector, to Transient.RunAsync.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Obrotro.CloudServices.Agent.Retry
{
	public class FluentRetryBuilder : IRetryPolicyBuilder, IDelayBuilder, IRetryExecutor
	{
		private readonly ITransientErrorDetector _detector;

		private int _maxTries;

		private TimeSpan _interval;
		private TimeSpan _maxInterval;
		private TimeSpan? _extraJitter;

		private bool _flowSyncContext;

		private bool _immediateRetry;


		internal FluentRetryBuilder(ITransientErrorDetector detector)
		{
			_detector = detector;
		}

		public IDelayBuilder Tries(int maxTries)
		{
			if (maxTries < 1) throw new ArgumentOutOfRangeException(nameof(maxTries), "Must be greater than 0.");

			_maxTries = maxTries;
			return this;
		}

		public IDelayBuilder Indefinitely()
		{
			// This is stored as 0, the value RetryPolicy treats as no limit.
			_maxTries = RetryPolicy.UnlimitedAttempts;
			return this;
		}

		public IRetryExecutor IntervalOf(TimeSpan interval)
		{
			// Negative intervals pass this check, but ExponentialBackoffDelay's constructor
			// rejects them when Exponential runs.
			if (interval == TimeSpan.Zero) throw new ArgumentOutOfRangeException(nameof(interval), "Must provide a non-zero interval.");

			_interval = interval;
			_maxInterval = TimeSpan.MaxValue;

			return this;
		}

		public IRetryExecutor IntervalOf(TimeSpan interval, TimeSpan maxInterval)
		{
			// This runs the zero check and resets the cap first, and then the cap check compares
			// against the new interval.
			IntervalOf(interval);

			if (maxInterval < interval) throw new ArgumentOutOfRangeException(nameof(maxInterval), "Cannot be less than interval");
			_maxInterval = maxInterval;

			return this;
		}

		public IRetryExecutor FlowSyncContext()
		{
			_flowSyncContext = true;
			return this;
		}

		public IRetryExecutor ImmediateFirstRetry()
		{
			_immediateRetry = true;
			return this;
		}

		public IRetryExecutor ExtraJitter(TimeSpan maxExtra)
		{
			_extraJitter = maxExtra;
			return this;
		}

		public Task<T> Exponential<T>(Func<Task<T>> operation, CancellationToken cancel = default(CancellationToken))
		{
			// The operation ignores the token, but the token still cancels waits and later
			// attempts.
			return Exponential(_ => operation(), cancel);
		}

		public Task<T> Exponential<T>(Func<CancellationToken, Task<T>> operation, CancellationToken cancel)
		{
			IDelayAlgorithm algorithm = new ExponentialBackoffDelay(_interval, _maxInterval);

			if (_extraJitter.HasValue)
				algorithm = new ExtraJitter(algorithm, _extraJitter.Value);

			// This is wrapped last, so attempt 1 gets no delay and no jitter. Attempt 2 onward
			// uses the exponential delay for its own attempt number, about twice the interval at
			// attempt 2.
			if (_immediateRetry)
				algorithm = new ChainedDelayAlgorithm(new NoDelay(), algorithm, 1);

			return Transient.RunAsync(operation, new RetryPolicy(algorithm, _detector, _maxTries), cancel, _flowSyncContext);
		}

		public Task Exponential(Func<Task> operation, CancellationToken cancel = default(CancellationToken))
		{
			return Exponential(_ => operation(), cancel);
		}

		public Task Exponential(Func<CancellationToken, Task> operation, CancellationToken cancel)
		{
			IDelayAlgorithm algorithm = new ExponentialBackoffDelay(_interval, _maxInterval);

			if (_extraJitter.HasValue)
				algorithm = new ExtraJitter(algorithm, _extraJitter.Value);

			if (_immediateRetry)
				algorithm = new ChainedDelayAlgorithm(new NoDelay(), algorithm, 1);

			return Transient.RunAsync(operation, new RetryPolicy(algorithm, _detector, _maxTries), cancel, _flowSyncContext);
		}
	}
}
