/*
 * Runs an operation repeatedly until it succeeds, a non-transient exception escapes, or the
 * policy's attempt limit is reached, logging each step and raising starting, failed and finished
 * events. RetryUntilLimitAsync loops over RetryOnceAsync. RetryOnceAsync counts the attempt, calls
 * InvokeAsync and classifies any exception through the policy. Between attempts the loop waits a
 * randomised delay that can grow exponentially. The attempt counter belongs to the instance and is
 * only set to zero in the constructor, so MaximumRetries limits the total attempts across every
 * run of that instance.
 */
using System;
using System.Threading.Tasks;

using Obrotro.CloudServices.Logging;

namespace Obrotro.CloudServices.ServiceRuntime.Retry
{
	public abstract class RetryableBase
	{
		public delegate void FailedEventHandler(object sender, EventArgs e);
		public delegate void FinishedEventHandler(object sender, EventArgs e);
		public delegate void StartingEventHandler(object sender, EventArgs e);
		private uint _count;
		private readonly RetryPolicy _policy;
		private readonly Random _random;
		private readonly string _message;
		private readonly ILogger _log;
		protected RetryableBase(RetryPolicy policy, string message, ILogger log)
		{
			if (null == policy)
			{
				throw new ArgumentNullException("policy");
			}

			if (null == message)
			{
				throw new ArgumentNullException("message");
			}

			if (null == log)
			{
				throw new ArgumentNullException("log");
			}

			_count = 0;
			_policy = policy;
			_message = message;
			_log = log;
			_random = new Random();
			Finished = false;
		}
		public bool Finished { get; set; }
		public event FailedEventHandler OnFailed;
		public event FinishedEventHandler OnFinished;
		public event StartingEventHandler OnStarting;
		/// <summary>
		/// With MaximumRetries 3 and ThrowLastException false, three transient failures end the
		/// loop with an error log and a normal return; with ThrowLastException true, the third
		/// failure is rethrown instead.
		/// </summary>
		public async Task RetryUntilLimitAsync()
		{
			while (true)
			{
				if (await RetryOnceAsync().ConfigureAwait(false))
				{
					return;
				}

				// MaximumRetries counts total attempts, so the default of 1 allows a single try
				// with no delay.
				if (_count >= _policy.MaximumRetries)
				{
					break;
				}

				var timeSpan = GetPreRetryTimespan();
				_log.Write($"RetryDelay: {_count} Delay: {timeSpan} Operation: {_message}");
				await Task.Delay(timeSpan).ConfigureAwait(false);
			}

			_log.Write($"RetryFailed: {_count} Operation: {_message}", LoggingLevel.Error);
		}
		public void RetryUntilLimit()
		{
			try
			{
				// Blocks the calling thread until the async loop finishes and unwraps the
				// AggregateException so the caller sees the underlying exception type.
				RetryUntilLimitAsync().Wait();
			}
			catch (AggregateException exception)
			{
				throw exception.GetBaseException();
			}
		}
		protected virtual void Invoke()
		{
			throw new InvalidOperationException("Invoke method not defined.");
		}
		/// <summary>
		/// The default runs the synchronous Invoke, so a subclass may override either method;
		/// overriding neither raises an InvalidOperationException, which the policy then classifies
		/// like any other failure.
		/// </summary>
		protected virtual Task InvokeAsync()
		{
			Invoke();
			return Task.FromResult(true);
		}
		private async Task<bool> RetryOnceAsync()
		{
			BeginRetryOnce();
			try
			{
				await InvokeAsync().ConfigureAwait(false);
			}
			catch (Exception exception)
			{
				var message = exception.GetBaseException().Message;
				// A non-transient exception is rethrown at once, even on the first attempt,
				// skipping the failed event.
				if (!_policy.IsTransientException(exception))
				{
					_log.Write(
						$"RetryException: {_count} Operation: {_message}. Will not retry operation after non-transient error: {message}",
						LoggingLevel.Warn);
					throw;
				}

				FailRetryOnce();
				if (_policy.ShouldThrowException(_count))
				{
					_log.Write(
						$"RetryException: {_count} Operation: {_message}. Will throw last errorr: {message}",
						LoggingLevel.Warn);
					throw;
				}

				_log.Write(
					$"RetryException: {_count} Operation: {_message}. Will retry operation after transient error: {message}",
					LoggingLevel.Warn);
				return false;
			}

			EndRetryOnce();

			return true;
		}
		private void BeginRetryOnce()
		{
			// This only triggers if a run is started again after the instance has used up its
			// attempts.
			if (_count >= _policy.MaximumRetries)
			{
				throw new InvalidOperationException("Exceeded maximum retries.");
			}

			++_count;

			_log.Write($"RetryStarting: {_count} Operation: {_message}");

			if (null != OnStarting)
			{
				OnStarting(this, EventArgs.Empty);
			}
		}
		private void FailRetryOnce()
		{
			_log.Write($"RetryFailed: {_count} Operation: {_message}", LoggingLevel.Warn);
			if (null != OnFailed)
			{
				OnFailed(this, EventArgs.Empty);
			}
		}
		private void EndRetryOnce()
		{
			Finished = true;
			_log.Write($"RetryFinished: {_count} Operation: {_message}");

			if (null != OnFinished)
			{
				OnFinished(this, EventArgs.Empty);
			}
		}
		private TimeSpan GetPreRetryTimespan()
		{
			var maximumTimeSpan = _policy.PreRetryTimeSpanMaximum;
			var minimumTimeSpan = _policy.PreRetryTimeSpanMinimum;

			// For example, minimum 1s, maximum 3s and a random draw of 0.5 give 2s; if the maximum
			// is not above the minimum, the minimum is used as is.
			var initialTimeSpan = maximumTimeSpan > minimumTimeSpan
				? minimumTimeSpan + TimeSpan.FromMilliseconds(_random.NextDouble() * (maximumTimeSpan - minimumTimeSpan).TotalMilliseconds)
				: minimumTimeSpan;

			// * - if not using incremental then just return back the original data
			if (!_policy.UseIncrementalIntervals)
			{
				return initialTimeSpan;
			}
			else
			{
				// get exponential back-off
				var magnitude = TimeSpan.FromMilliseconds((Math.Pow(2, (double)(_count - 1)) * 500));

				// add the two
				return initialTimeSpan + magnitude;
			}
		}
	}
}
