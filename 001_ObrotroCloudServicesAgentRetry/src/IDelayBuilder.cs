/*
 * Fluent step that sets the backoff interval, optionally with an upper cap.
 */
using System;

namespace Obrotro.CloudServices.Agent.Retry
{
	public interface IDelayBuilder
	{
		IRetryExecutor IntervalOf(TimeSpan interval);
		IRetryExecutor IntervalOf(TimeSpan interval, TimeSpan maxInterval);
	}
}
