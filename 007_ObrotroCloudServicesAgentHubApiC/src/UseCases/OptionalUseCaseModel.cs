/*
 * Holds a name; the internal Sample returns a new instance named test on each access.
 */
namespace Obrotro.CloudServices.AgentHub.ApiClient.UseCases
{
    public sealed class OptionalUseCaseModel
    {
        public string Name { get; set; }

        internal static OptionalUseCaseModel Sample => new() { Name = "test" };
    }
}
