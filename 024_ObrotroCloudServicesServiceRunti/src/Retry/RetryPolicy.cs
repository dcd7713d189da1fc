/*
 * Abstract retry settings: attempt limit, delay bounds, back-off switch and rethrow choice.
 * Subclasses decide which exceptions count as transient.
 */
using System;

namespace Obrotro.CloudServices.ServiceRuntime.Retry
{
	public abstract class RetryPolicy
	{
		public virtual uint MaximumRetries { get; set; } = 1;
		public virtual bool ThrowLastException { get; set; } = true;
		public virtual TimeSpan PreRetryTimeSpanMaximum { get; set; }
		public virtual TimeSpan PreRetryTimeSpanMinimum { get; set; }
		public virtual bool UseIncrementalIntervals { get; set; }
		public abstract bool IsTransientException(Exception exception);
		/// <summary>
		/// With MaximumRetries 3, a count of 3 returns true only if ThrowLastException is set.
		/// </summary>
		public bool ShouldThrowException(ulong count)
		{
			return count >= MaximumRetries && ThrowLastException;
		}
	}
}
