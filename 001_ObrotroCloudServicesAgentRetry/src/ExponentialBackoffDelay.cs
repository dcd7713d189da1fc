/*
 * Computes exponential backoff: each attempt doubles the delay from a unit interval until it is
 * capped at a maximum, and then a random offset of up to a third either way is added.
 */
using System;

namespace Obrotro.CloudServices.Agent.Retry
{
	public class ExponentialBackoffDelay : IDelayAlgorithm
	{
		public ExponentialBackoffDelay() : this(TimeSpan.FromSeconds(.5), TimeSpan.FromMinutes(30))
		{
			
		}

		public ExponentialBackoffDelay(TimeSpan unitInterval, TimeSpan maximumInterval)
		{
			if(unitInterval.Ticks < 0) throw new ArgumentOutOfRangeException(nameof(unitInterval));

			if(maximumInterval.Ticks < 0 ) throw new ArgumentOutOfRangeException(nameof(maximumInterval));

			_unitInterval = unitInterval;
			_maxInterval = maximumInterval;

			_attemptReachesMaxInterval = MaxIntervalReachedAtAttempt();
		}
		private int MaxIntervalReachedAtAttempt()
		{
			return checked((int)Math.Log(_maxInterval.TotalMilliseconds / _unitInterval.TotalMilliseconds, 2) + 1);
		}

		private readonly TimeSpan _unitInterval;
		private readonly TimeSpan _maxInterval;

		private readonly int _attemptReachesMaxInterval;

		private Random _rand = null;

		public TimeSpan GetDelay(int attempt)
		{
			if(attempt < 0) throw new ArgumentOutOfRangeException(nameof(attempt));

			if(_rand == null)
				_rand = new Random();

			double value;

			// The defaults give a cap attempt of 12 (log2 of 1,800,000 / 500 is about 11.8,
			// truncated, plus 1), so attempt 12 yields 2048 × 500 = 1,024,000 ms and attempt 13
			// the full 1,800,000 ms.
			if(attempt > _attemptReachesMaxInterval)
				value = _maxInterval.TotalMilliseconds;
			else
				value = Math.Pow(2, attempt - 1) * _unitInterval.TotalMilliseconds;

			double third = value / 3;
			// NextDouble is in [0, 1), so attempt 1 with the defaults lands between about 333 and
			// 667 ms.
			double randomWithinThird = (_rand.NextDouble() - 0.5) * (third * 2);

			return TimeSpan.FromMilliseconds(value + randomWithinThird);
		}
	}
}
