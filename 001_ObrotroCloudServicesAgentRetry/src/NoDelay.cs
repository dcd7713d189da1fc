/*
 * Returns a zero delay for every attempt, so retries run immediately.
 */
using System;

namespace Obrotro.CloudServices.Agent.Retry
{
	public class NoDelay : IDelayAlgorithm
	{
		public TimeSpan GetDelay(int attempt)
		{
			return TimeSpan.Zero;
		}
	}
}
