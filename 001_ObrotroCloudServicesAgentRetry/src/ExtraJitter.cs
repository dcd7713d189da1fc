/*
 * Adds a uniform random extra delay, from zero up to a maximum, on top of another algorithm's
 * delay.
 */
using System;

namespace Obrotro.CloudServices.Agent.Retry
{
	public class ExtraJitter : IDelayAlgorithm
	{
		private readonly IDelayAlgorithm _firstAlgorithm;
		private readonly double _msMaxExtraDelay;

		private Random _rand;

		public ExtraJitter(IDelayAlgorithm first, TimeSpan msMaxExtraDelay)
		{
			_firstAlgorithm = first;
			_msMaxExtraDelay = msMaxExtraDelay.TotalMilliseconds;
		}

		public TimeSpan GetDelay(int attempt)
		{
			if (_rand == null)
				_rand = new Random();

			// This is added on top of the inner delay, so the result never falls below it.
			var justTheJitter = TimeSpan.FromMilliseconds(_rand.NextDouble() * _msMaxExtraDelay);
			return _firstAlgorithm.GetDelay(attempt) + justTheJitter;
		}
	}
}
