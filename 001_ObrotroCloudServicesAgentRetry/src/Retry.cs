/*
 * Entry point for the fluent retry builder, bound to a transient-error detector.
 */
namespace Obrotro.CloudServices.Agent.Retry
{
	public static class Retry
	{
		public static IRetryPolicyBuilder OnTransient(ITransientErrorDetector detector)
		{
			return new FluentRetryBuilder(detector);
		}
	}

}
