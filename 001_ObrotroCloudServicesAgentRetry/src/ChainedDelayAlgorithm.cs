/*
 * Picks one of two delay algorithms by attempt number, giving early retries one schedule and later
 * retries another.
 */
using System;

namespace Obrotro.CloudServices.Agent.Retry
{
	public class ChainedDelayAlgorithm : IDelayAlgorithm
	{
		private readonly IDelayAlgorithm _first;
		private readonly IDelayAlgorithm _second;

		private readonly int _transitionAfterAttempt;

		public ChainedDelayAlgorithm(IDelayAlgorithm first, IDelayAlgorithm second, int transitionAfterAttempt)
		{
			_first = first;
			_second = second;

			_transitionAfterAttempt = transitionAfterAttempt;
		}

		public TimeSpan GetDelay(int attempt)
		{
			// An attempt equal to the transition still uses the first algorithm, and the second
			// gets the unchanged attempt number.
			return attempt > _transitionAfterAttempt ? _second.GetDelay(attempt) : _first.GetDelay(attempt);
		}
	}
}
