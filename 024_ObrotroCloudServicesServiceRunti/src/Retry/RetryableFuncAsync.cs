/*
 * Adapts a Func<Task> to RetryableBase, calling the delegate again on each attempt, so every retry
 * starts new work.
 */
using System;
using System.Threading.Tasks;
using Obrotro.CloudServices.Logging;

namespace Obrotro.CloudServices.ServiceRuntime.Retry
{
	public sealed class RetryableFuncAsync : RetryableBase
	{
		private readonly Func<Task> _func;
		public RetryableFuncAsync(Func<Task> func, RetryPolicy policy, string message, ILogger log)
			: base(policy, message, log)
		{
			if (null == func)
			{
				throw new ArgumentNullException("func");
			}

			_func = func;
		}
		protected override Task InvokeAsync()
		{
			return _func();
		}
	}
}
