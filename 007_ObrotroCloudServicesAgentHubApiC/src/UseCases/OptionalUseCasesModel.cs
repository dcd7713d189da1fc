/*
 * Wraps optional use cases under Items and offers a sample instance.
 */
#nullable disable
namespace Obrotro.CloudServices.AgentHub.ApiClient.UseCases;

using System.Collections.Generic;

public sealed class OptionalUseCasesModel
{
    public IEnumerable<OptionalUseCaseModel> Items { get; set; }
    
    /// <summary>
    /// Builds a fresh one-item instance on every access.
    /// </summary>
    internal static OptionalUseCasesModel Sample => new()
    {
        Items = new[] { OptionalUseCaseModel.Sample },
    };
}
