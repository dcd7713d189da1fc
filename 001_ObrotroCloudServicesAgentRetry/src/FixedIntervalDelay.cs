/*
 * Returns the same delay for every attempt, half a second by default, ignoring the attempt number.
 */
using System;

namespace Obrotro.CloudServices.Agent.Retry
{
	public class FixedIntervalDelay : IDelayAlgorithm
	{
		public FixedIntervalDelay() : this(TimeSpan.FromSeconds(.5))
		{
		}

		public FixedIntervalDelay(TimeSpan interval)
		{
			_interval = interval;
		}

		private readonly TimeSpan _interval;

		public TimeSpan GetDelay(int attempt)
		{
			return _interval;
		}
	}
}
