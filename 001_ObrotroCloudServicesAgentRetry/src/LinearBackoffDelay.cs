/*
 * Computes a delay that grows linearly with the attempt number, rounded to whole milliseconds and
 * capped at a maximum.
 */
using System;

namespace Obrotro.CloudServices.Agent.Retry
{
	public class LinearBackoffDelay : IDelayAlgorithm
	{
		private readonly double _slope;
		private readonly TimeSpan _maximumInterval;

		private readonly TimeSpan _unitInterval;

		public LinearBackoffDelay() : this(1.0, TimeSpan.FromSeconds(.5), TimeSpan.FromMinutes(30))
		{				
		}

		public LinearBackoffDelay(double slope, TimeSpan unitInterval, TimeSpan maximumInterval)
		{
			if (slope < 0.0) throw new ArgumentOutOfRangeException(nameof(slope));

			_slope = slope;
			_unitInterval = unitInterval;
			_maximumInterval = maximumInterval;
		}

		public TimeSpan GetDelay(int attempt)
		{
			if (attempt < 0) throw new ArgumentOutOfRangeException(nameof(attempt));

			// With the defaults (slope 1, 500 ms), attempt 3 gives 1500 ms and attempt 0 gives
			// zero, while any result at or above the maximum returns the maximum.
			long milliseconds = (long)Math.Round(attempt * _slope * _unitInterval.TotalMilliseconds);
			var result = TimeSpan.FromMilliseconds(milliseconds);
			if (result < _maximumInterval) return result;

			return _maximumInterval;
		}
	}

}
