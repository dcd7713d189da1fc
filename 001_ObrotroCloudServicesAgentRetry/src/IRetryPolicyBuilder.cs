/*
 * First fluent step: fixes a try limit or allows unlimited tries.
 */
namespace Obrotro.CloudServices.Agent.Retry
{
	public interface IRetryPolicyBuilder
	{
		IDelayBuilder Tries(int maxTries);
		IDelayBuilder Indefinitely();
	}
}
