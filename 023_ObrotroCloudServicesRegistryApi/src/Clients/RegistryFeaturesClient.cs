using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Obrotro.CloudServices.AspNetCore.ApiClient;
using Obrotro.CloudServices.Registry.Api.CanaryFeatures;

namespace Obrotro.CloudServices.Registry.Api.Clients
{
    /// <summary>
    /// SDK for accessing the Registry Features REST API.
    /// </summary>
    [System.Obsolete("Use Features SDK instead: https://docs.example/features-sdk", false)]
    public sealed class RegistryFeaturesClient : ServiceClient<RegistryFeaturesClient>, IRegistryFeaturesClient
    {
        /// <summary>
        /// A fixed customer segment placed ahead of the feature paths below, used in place of a
        /// caller's customer.
        /// </summary>
        private const string OverriddenCustomer  = "/root";
        private const string FeatureCustomerPath = "featurecustomer";
        private const string FeaturesPath        = "features";

        /// <summary>
        /// Most calls go through this wrapper; GetEnabledCustomerFeatures calls ReturnJson on the
        /// base class directly instead.
        /// </summary>
        private readonly ClientExWrapper<RegistryFeaturesClient> _wrapper;

        /// <summary> initialize a RegistryFeaturesClient with a URI.
        /// </summary>
        /// <param name="uri">The resource manager url</param>
        public RegistryFeaturesClient(string uri)
            : base(uri)
        {
            // Both constructors create the wrapper, so it is never null once construction
            // completes.
            _wrapper = new ClientExWrapper<RegistryFeaturesClient>(this);
        }

        /// <summary> initialize a RegistryFeaturesClient with a HttpClient.
        /// </summary>
        /// <param name="client">An http client</param>
        public RegistryFeaturesClient(HttpClient client)
            : base(client)
        {
            _wrapper = new ClientExWrapper<RegistryFeaturesClient>(this);
        }
        #region EnabledDistribution
        /// <summary> Create a new featuresetting if don't have if it's a new feature.
        ///  It will overwrite the featuresetting if exist
        /// </summary>
        [System.Obsolete("Use Features SDK instead: https://docs.example/features-sdk")]
        public async Task CreateFeatureCustomer(string id, string customerName, FeatureCustomerUpdateModel model, CancellationToken token = default)
        {
            // The id and customer name go into the path unescaped, so a '/' in either adds a path
            // segment.
            var request = ServiceRequest.Post($"{FeatureCustomerPath}/{id}/{customerName}")
                                           .WithBodyAsJson(model)
                                           .Build();

            await _wrapper.AsDiscard(request, token).ConfigureAwait(false);
        }

        /// <summary> 
        /// Check if a feature is enabled by customer overwrite/override process
        /// It will override in such a sequence
        /// 1. Get the customers overwrite override setting if a setting is found return the result
        /// 2. Get the object of "enabled" custoemrs if a customer found return the result
        /// </summary>
        /// <returns>Returns a bool value indicate if a feature is enabled for a spesicifc customer. </returns>
        [System.Obsolete("Use Features SDK instead: https://docs.example/features-sdk")]
        public async Task<bool> IsCustomerFeatureEnabled(string customer, string feature, CancellationToken token = default)
        {
            // Here the caller's customer leads the path, unlike the feature calls that use the
            // fixed customer segment.
            var request = ServiceRequest.Get($"{customer}/{FeatureCustomerPath}/{feature}").Build();
            var customerFeatureResult = await _wrapper.AsJson<FeatureCustomer>(request, token: token).ConfigureAwait(false);

            // A null result or a missing Enabled value both count as disabled.
            return customerFeatureResult?.Enabled ?? false;
        }

        /// <summary> 
        /// Gets a list of enabled feature of a customer.
        /// </summary>
        /// <returns>Returns a <see cref="EnabledCustomerFeatures"/> object containe a string list of feature names, and a string list of self promotion customers </returns>
        [System.Obsolete("Use Features SDK instead: https://docs.example/features-sdk")]
        public async Task<EnabledCustomerFeatures> GetEnabledCustomerFeatures(string customer, CancellationToken token = default)
        {
            // "enabled" is a fixed final segment, so the path ends in featurecustomer/enabled.
            var request = ServiceRequest.Get($"{customer}/{FeatureCustomerPath}/enabled").Build();

            // This result is passed through unchanged and may be null.
            return await ReturnJson<EnabledCustomerFeatures>(request, token: token).ConfigureAwait(false);
        }

        /// <summary>   
        /// Update or insert the a customer's featuresetting, by encompassing featuresetting properties such that the operation
        /// does not overwrite all properties but instead upserts. This method provides a method of updating the featuresetting such
        /// that a fetch from backend of the featuresetting need not take place. Calling this can be considered idempotent, since the last
        /// state of the featuresetting is what will be returned by further API calls.
        /// </summary>
        [System.Obsolete("Use Features SDK instead: https://docs.example/features-sdk")]
        public async Task UpsertFeatureCustomer(string customer, string feature, FeatureCustomerUpdateModel model, CancellationToken token = default)
        {
            // The feature and then the customer follow the feature-customer path, as in CreateFeatureCustomer.
            var request = ServiceRequest.Put($"{OverriddenCustomer}/{FeatureCustomerPath}/{feature}/{customer}")
                                           .WithBodyAsJson(model)
                                           .Build();

            await _wrapper.AsDiscard(request, token).ConfigureAwait(false);
        }
        #endregion
        #region FeatureDistribution
        /// <summary>
        /// Returns the current feature state for a feature. An example of a feature state can be returned from the following successful HTTP request.
        /// {
        ///   "State": 2,
        ///   "HighRiskCrusherPercentage": 50,
        ///   "SelfPromotedCrusherCustomerIdList": [ ],
        ///   "CrusherCustomerIdList": [ ],
        ///   "Id": "41380489-6a9a-468e-a15f-1b811bf94e0b",
        ///   "Description": "GVT test entity. A testing entity to be used among others for global variable test. Please do not delete.",
        ///   "FullName": "GVT Test",
        ///   "GroupName": "GVT Group",
        ///   "LowRiskCrusherPercentage": 10
        /// }
        /// </summary>
        /// <param name="feature"> Id of the feature to get state information for </param>
        /// <param name="token"> A fresh cancellation token to allow cancelling async tasks </param>
        /// <returns> A task that when complete returns data representing feature state </returns>
        [System.Obsolete("Use Features SDK instead: https://docs.example/features-sdk")]
        public async Task<FeatureState> GetFeatureState(string feature, CancellationToken token = default)
        {
            var request = ServiceRequest.Get($"{OverriddenCustomer}/{FeaturesPath}/{feature}").Build();

            // Requested with ReturnStyle.DefaultWhenNotSuccessful, unlike GetAllFeatures below, which uses the
            // wrapper's default style.
            return await _wrapper.AsJson<FeatureState>(request, ReturnStyle.DefaultWhenNotSuccessful, token).ConfigureAwait(false);
        }

        /// <summary>
        /// Returns available features. An example of an all-features can be returned from the following successful HTTP request.
        /// {
        ///   "Drop1.Features": {
        ///     "HighRiskCrusherPercentage": 50,
        ///     "FullName": "Drop1.Features",
        ///     "Description": "Drop1.Features",
        ///     "GroupName": "Drop1.Features",
        ///     "State": 2,
        ///     "LowRiskCrusherPercentage": 10,
        ///     "Id": "Drop1.Features"
        ///   },
        ///   "Gvt": {
        ///     "HighRiskCrusherPercentage": 10,
        ///     "FullName": "GVT Test",
        ///     "Description": "GVT",
        ///     "GroupName": "GVT Group",
        ///     "State": 2,
        ///     "LowRiskCrusherPercentage": 50,
        ///     "Id": "Gvt"
        ///   }
        /// }
        /// <!--
        /// Although an error can be returned as a JSON object there are errors in conveying this
        /// information so when parsing the JSON, null may be returned.
        /// -->
        /// </summary>
        /// <param name="token"> A fresh cancellation token to allow cancelling async tasks </param>
        /// <returns> A task that when complete returns all of the features the system knows about</returns>
        [System.Obsolete("Use Features SDK instead: https://docs.example/features-sdk")]
        public async Task<Features> GetAllFeatures(CancellationToken token = default)
        {
            var request = ServiceRequest.Get($"{OverriddenCustomer}/{FeaturesPath}").Build();

            return await _wrapper.AsJson<Features>(request, token: token).ConfigureAwait(false);
        }

        /// <summary> Creates a specific feature </summary>
        /// <param name="id">The feature ID</param>
        /// <param name="token"> A fresh cancellation token to allow cancelling async tasks </param>
        [System.Obsolete("Use Features SDK instead: https://docs.example/features-sdk")]
        public async Task CreateFeature(string id, CancellationToken token = default)
        {
            // No body is sent; the id in the path is the only data.
            var request = ServiceRequest.Post($"{OverriddenCustomer}/{FeaturesPath}/{id}").Build();

            await _wrapper.AsDiscard(request, token).ConfigureAwait(false);
        }

        /// <summary>
        /// Update the state for a feature
        /// </summary>
        /// <param name="id"> The feature id. Feature must already exist or else http404.</param>
        /// <param name="state"> Does the feature need to be observed, unobserved, enabled or disabled?</param>
        [System.Obsolete("Use Features SDK instead: https://docs.example/features-sdk")]
        public async Task UpdateFeatureState(string id, string state, CancellationToken token = default)
        {
            // The state is a path segment, so its text must match what the server route accepts.
            var request = ServiceRequest.Put($"{OverriddenCustomer}/{FeaturesPath}/{id}/{state}")
                                           .Build();

            await _wrapper.AsDiscard(request, token).ConfigureAwait(false);
        }
        #endregion
    }
}
