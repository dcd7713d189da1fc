/*
 * Calls the registry service for the installer UI, either to list a customer's writable resource
 * locations or to read or set the customer's terms-of-service agreement. Each call loads the
 * shared properties for the application id anew, builds a registry URI for the customer from a
 * template, takes the bearer token from the "CwsToken" property, and disposes its client after the
 * one request. Errors go to the diagnostics sink, with HTTP and aggregate exceptions unpacked.
 * After logging, GetLocations returns null, while both terms-of-service calls rethrow.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Http;
using Obrotro.CloudServices.Registry.Api.Clients;
using Obrotro.CloudServices.Registry.Api.Models;
using Obrotro.CloudServices.ServiceRuntime.ApiClient;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using Obrotro.CloudServices.SetupTools.Setup.MetaInstaller;
using Obrotro.CloudServices.SetupTools.Setup.UI.Uninstall;

namespace Obrotro.CloudServices.SetupTools.Setup.UI.Utilities
{
    internal sealed class ServiceHelper
    {
        private readonly IInstallationManagerDiagnostics _diagnostics;

        /// <summary>
        /// Key for the SharedPropertyManager that each request loads.
        /// </summary>
        private readonly string _applicationId;

        public ServiceHelper(IInstallationManagerDiagnostics diagnostics, string applicationId)
        {
            _diagnostics = diagnostics;
            _applicationId = applicationId;
        }

        /// <summary>
        /// The URI comes from the geo-specific service template, unlike the terms-of-service calls,
        /// which use the "ServiceAddressFormat" property.
        /// </summary>
        public async Task<IList<LocationData>> GetLocations(string customerName, string geo)
        {
            try
            {
                var sharedProperties = new SharedPropertyManager(_applicationId).Load();

                var serviceUri = CwsDefaults.GenerateServiceUri(
                    CwsDefaults.GetGeoServiceTemplate(geo, sharedProperties),
                    "registry",
                    customerName,
                    sharedProperties);

                var token = sharedProperties.GetSharedProperty<string, string>("CwsToken");

                using (var registryClient = new RegistryLocationsClient(
                    serviceUri,
                    new RequestSettings { BearerToken = token }))
                {
                    var locations = await registryClient.GetResourceLocations();

                    // Read-only locations are dropped and the rest are sorted by name; for
                    // example, writable B and A plus read-only C give [A, B].
                    return (from l in locations.Items where !l.ReadOnly select new LocationData() { LocationId = l.Id, LocationName = l.Name })
                        .OrderBy(item => item.LocationName).ToList();
                }
            }
            catch (Exception ex)
            {
                LogException(ex);
                // Callers must treat null as a failure, which is distinct from an empty list
                // meaning there are no writable locations.
                return null;
            }
        }

        public async Task<TermsOfServiceData> GetTermsOfService(string customerName)
        {
            try
            {
                using (var registryClient = GetRegistryTermsOfServiceClient(customerName))
                {
                    // The request is always made for the "root" terms of service; a null model
                    // comes back as a null result.
                    var termsOfServiceModel = await registryClient.GetCustomerTermsOfService("root");
                    return ToTermsOfServiceData(termsOfServiceModel);
                }
            }
            catch (Exception ex)
            {
                LogException(ex);
                // The exception is logged and then rethrown with its original stack, so callers
                // handle the failure themselves.
                throw;
            }
        }

        public async Task<TermsOfServiceAgreementModel> SetTermsOfServiceAgreement(string customerName, TermsOfServiceAgreementModel agreement)
        {
            try
            {
                using (var registryClient = GetRegistryTermsOfServiceClient(customerName))
                {
                    return await registryClient.SetCustomerTermsOfService(agreement);
                }
            }
            catch (Exception ex)
            {
                LogException(ex);
                throw;
            }
        }

        /// <summary>
        /// Inner exceptions of an AggregateException are handled recursively, so nested aggregates
        /// produce one log entry per innermost exception.
        /// </summary>
        private void LogException(Exception ex)
        {
            var httpEx = ex as HttpResponseException;
            if (httpEx != null)
            {
                // For HTTP failures only the status code and reason phrase are logged, not the
                // exception message.
                _diagnostics.Log(LogLevel.Error, "ServiceHelper request failed. Reason Code {0}, Reason Phrase {1}: ",
                    httpEx.Response.StatusCode, httpEx.Response.ReasonPhrase);
            }
            else
            {
                var aggEx = ex as AggregateException;
                if (aggEx != null)
                {
                    foreach (var innerEx in aggEx.InnerExceptions)
                    {
                        LogException(innerEx);
                    }
                }
                else
                {
                    _diagnostics.Log(LogLevel.Error, "ServiceHelper request failed: " + ex.Message);
                }
            }
        }

        /// <summary>
        /// The caller owns the returned client and must dispose it; both public callers wrap it in
        /// using.
        /// </summary>
        private RegistryCustomerTermsOfServiceClient GetRegistryTermsOfServiceClient(string customerName)
        {
            var sharedProperties = new SharedPropertyManager(_applicationId).Load();

            var serviceUri = CwsDefaults.GenerateServiceUri(
                sharedProperties.GetSharedProperty<string, string>("ServiceAddressFormat"),
                "registry",
                customerName,
                sharedProperties);

            var token = sharedProperties.GetSharedProperty<string, string>("CwsToken");

            return new RegistryCustomerTermsOfServiceClient(
                serviceUri,
                new RequestSettings { BearerToken = token });
        }

        /// <summary>
        /// A null model gives null; otherwise Accepted always starts false, because no acceptance
        /// state is mapped from the model.
        /// </summary>
        private static TermsOfServiceData ToTermsOfServiceData(MasterTermsOfServiceModel model)
        {
            if (model != null)
            {
                return new TermsOfServiceData()
                {
                    Version = model.Version,
                    RtfContentUri = model.RtfContentUri,
                    Accepted = false
                };
            }
            return null;
        }
    }
}
