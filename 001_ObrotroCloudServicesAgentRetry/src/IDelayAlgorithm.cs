/*
 * Maps a retry attempt number to the wait before the next try.
 */
using System;

namespace Obrotro.CloudServices.Agent.Retry
{
	public interface IDelayAlgorithm
	{
		TimeSpan GetDelay(int attempt);
	}
}
