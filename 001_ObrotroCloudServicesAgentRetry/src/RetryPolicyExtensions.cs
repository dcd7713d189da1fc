/*
 * Factory methods that build a retry policy from a detector, with a fixed or an exponential delay
 * and three tries by default.
 */
using System;

namespace Obrotro.CloudServices.Agent.Retry
{
	public static class RetryPolicyExtensions
	{
		public static RetryPolicy Fixed(this ITransientErrorDetector detector, TimeSpan interval, int maxTries = 3)
		{
			Guard.NotNull(detector, nameof(detector));
			// Zero and negative intervals are rejected here, while the delay classes themselves
			// accept zero.
			if (interval.TotalMilliseconds <= 0) throw new ArgumentOutOfRangeException(nameof(interval));

			return new RetryPolicy(new FixedIntervalDelay(interval), detector, maxTries);
		}

		public static RetryPolicy Exponential(this ITransientErrorDetector detector, TimeSpan interval, TimeSpan maxInterval, int maxTries = 3)
		{
			Guard.NotNull(detector, nameof(detector));
			if (interval.TotalMilliseconds <= 0) throw new ArgumentOutOfRangeException(nameof(interval));
			// A cap equal to the interval is accepted.
			if (maxInterval.TotalMilliseconds < interval.TotalMilliseconds) throw new ArgumentException(nameof(maxInterval));

			return new RetryPolicy(new ExponentialBackoffDelay(interval, maxInterval), detector, maxTries);
		}
	}

}
