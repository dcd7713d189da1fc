/*
 * Declares a disposable client contract for canary features at two levels. At the feature level it
 * creates features by id, reads all features or one feature's state, and updates a state. At the
 * customer level it creates or upserts a customer's feature settings from
 * FeatureCustomerUpdateModel, asks whether one feature is enabled, and lists the enabled features.
 * Every call takes an optional cancellation token.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Obrotro.CloudServices.AspNetCore.ApiClient;
using Obrotro.CloudServices.Registry.Api.CanaryFeatures;

namespace Obrotro.CloudServices.Registry.Api.Clients
{
    public interface IRegistryFeaturesClient : IDisposable
    {
        Task CreateFeatureCustomer(string id, string customerName, FeatureCustomerUpdateModel model, CancellationToken token = default);
        Task<bool> IsCustomerFeatureEnabled(string customer, string feature, CancellationToken token = default(CancellationToken));
        Task<EnabledCustomerFeatures> GetEnabledCustomerFeatures(string customer, CancellationToken token = default(CancellationToken));
        Task UpsertFeatureCustomer(string customer, string feature, FeatureCustomerUpdateModel model, CancellationToken token = default(CancellationToken));
        Task<FeatureState> GetFeatureState(string feature, CancellationToken token = default(CancellationToken));

        Task<Features> GetAllFeatures(CancellationToken token = default(CancellationToken));

        Task CreateFeature(string id, CancellationToken token = default(CancellationToken));

        /// <summary>
        /// The state is passed as a string, not as one of the integer levels in FeatureStates.
        /// </summary>
        Task UpdateFeatureState(string id, string state, CancellationToken token = default(CancellationToken));
    }
}
