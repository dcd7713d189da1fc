using System;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Text.Json;
using Obrotro.CloudServices.AspNetCore.ApiClient;
using Obrotro.CloudServices.Registry.Api.Models;
using Obrotro.CloudServices.Registry.Api.Properties;

namespace Obrotro.CloudServices.Registry.Api.Clients
{
    /// <summary>
    /// SDK for accessing the Registry Customer CustomerTermsOfService REST API
    /// </summary>
    public class RegistryCustomerTermsOfServiceClient : ServiceClient<RegistryCustomerTermsOfServiceClient>, IRegistryCustomerTermsOfServiceClient
    {
        /// <summary>
        /// Both paths are relative, so they resolve against the registry address given to the base
        /// class from either constructor.
        /// </summary>
        private const string TermsOfServicePath       = "customertermsofservice";
        private const string MasterTermsOfServicePath = "mastertermsofservice";
        
        /// <summary> Create a RegistryCustomerTermsOfServiceClient with a URI.
        /// </summary>
        /// <param name="uri">The registry url</param>
        public RegistryCustomerTermsOfServiceClient(string uri)
            : base(uri)
        {
        }

        /// <summary> Create a RegistryCustomerTermsOfServiceClient with a URI.
        /// </summary>
        /// <param name="client">An http client</param>
        public RegistryCustomerTermsOfServiceClient(HttpClient client)
            : base(client)
        {
        }

        /// <summary> Create a RegistryCustomerTermsOfServiceClient whose bearer token and headers come from the request settings.
        /// </summary>
        public RegistryCustomerTermsOfServiceClient(System.Uri serviceUri, ServiceRuntime.ApiClient.RequestSettings settings, HttpMessageHandler handler = null, bool disposeHandler = true)
            : base(serviceUri, settings, handler, disposeHandler)
        {
        }

        #region public methods

        /// <summary> Retrieves the terms and conditions a customer has agreed to.
        ///
        /// Returns null when customer has yet to agree to any terms and condition.
        /// </summary>
        /// <param name="resellerId"> Id of the reseller who owns the customer </param>
        /// <param name="token"> A fresh cancellation token to allow cancelling async tasks </param>
        /// <returns> A task that when complete returns the terms of service the customer has agreed to </returns>
        public async Task<MasterTermsOfServiceModel> GetCustomerTermsOfService(string resellerId, CancellationToken token = default)
        {
            // Only null and empty are rejected here; a whitespace-only id passes through and is
            // sent as is.
            ThrowIfNullOrEmpty(resellerId, nameof(resellerId));

            // The reseller id travels as an escaped query value, so characters such as '&' or '='
            // in it cannot split or add query parameters.
            var request = ServiceRequest.Get(TermsOfServicePath)
                                        .WithQuery("reseller", WebUtility.UrlEncode(resellerId))
                                        .Build();

            // Per the summary, a customer with no agreement yet yields null, because AsJson
            // returns null for an empty success body.
            return await AsJson<MasterTermsOfServiceModel>(request, token).ConfigureAwait(false);
        }

        /// <summary>
        /// Create the customers agreed terms of service respecting any versioning in the create terms model.
        /// 
        /// The caller of this method is responsible for overwriting the ResellerId. 
        /// If its been supplied by the caller it is ignored. 
        /// RootCustomerId must always be supplied and will be overwritten if not.
        /// 
        /// Customer is determined by authorization token.  
        /// </summary>
        /// <param name="model"> The details of the terms the reseller has agreed to </param>
        /// <param name="token"> A fresh cancellation token to allow cancelling async tasks </param>
        /// <returns> A task that when complete returns the terms of service the customer agreed to </returns>
        public async Task<TermsOfServiceAgreementModel> CreateCustomerTermsOfService(TermsOfServiceAgreementModel model, CancellationToken token = default)
        {
            // Only the model reference is checked; its fields go to the server unvalidated by this
            // client.
            ThrowIfNull(model, nameof(model));

            var request = ServiceRequest.Post(TermsOfServicePath)
                                        .WithBodyAsJson(model)
                                        .Build();

            return await AsJson<TermsOfServiceAgreementModel>(request, token).ConfigureAwait(false);
        }

        /// <summary>
        /// Set the customers agreed terms of service respecting the supplied reseller id and customer id, and any versioning in the model.
        /// 
        /// The caller of this method is responsible for overwriting the ResellerId in the model if that is not correct. 
        /// This method can be used to migrate the reseller not update the model from the http context. 
        /// RootCustomerId must always be supplied and will be overwritten if not.
        /// 
        /// Customer and reseller are determined by authorization token.  
        /// </summary>
        /// <param name="model"> The details of the terms the reseller has agreed to </param>
        /// <param name="token"> A fresh cancellation token to allow cancelling async tasks </param>
        public async Task<TermsOfServiceAgreementModel> SetCustomerTermsOfService(TermsOfServiceAgreementModel model, CancellationToken token = default)
        {
            ThrowIfNull(model, nameof(model));

            // PUT replaces the stored agreement where POST in the create method adds one; both
            // share the same path and error handling.
            var request = ServiceRequest.Put(TermsOfServicePath)
                                        .WithBodyAsJson(model)
                                        .Build();

            return await AsJson<TermsOfServiceAgreementModel>(request, token).ConfigureAwait(false);
        }

        /// <summary>
        /// Delete the customers agreed terms of service respecting the supplied reseller id and customer id 
        /// 
        /// Customer and reseller are determined by authorization token.  
        /// </summary>
        /// <param name="resellerId"> The reseller who owns the customer </param>
        /// <param name="token"> A fresh cancellation token to allow cancelling async tasks </param>
        public async Task DeleteCustomerTermsOfService(string resellerId, CancellationToken token = default)
        {
            ThrowIfNullOrEmpty(resellerId, nameof(resellerId));

            // The reseller travels in the query string, matching the get call, so both calls
            // address the same record.
            var request = ServiceRequest.Delete(TermsOfServicePath)
                                        .WithQuery("reseller", WebUtility.UrlEncode(resellerId))
                                        .Build();

            // A success response yields no value; any failure surfaces as a RegistryException from
            // AsDiscard.
            await AsDiscard(request, token).ConfigureAwait(false);
        }

        /// <summary>
        /// Gets the master terms of service
        /// </summary>
        /// <param name="token"> A fresh cancellation token to allow cancelling async tasks </param>
        /// <returns> A task that when complete returns the master terms of service</returns>
        public async Task<MasterTermsOfServiceModel> GetMasterTermsOfService(CancellationToken token = default)
        {
            // No argument is checked because this request carries only the fixed path.
            var request = ServiceRequest.Get(MasterTermsOfServicePath)
                                        .Build();

            return await AsJson<MasterTermsOfServiceModel>(request, token).ConfigureAwait(false);
        }

        /// <summary>
        /// Sets the master terms of service
        /// </summary>
        /// <param name="model"> The master terms of service <see cref="MasterTermsOfServiceModel"/></param>
        /// <param name="token"> A fresh cancellation token to allow cancelling async tasks </param>
        public async Task<MasterTermsOfServiceModel> SetMasterTermsOfService(MasterTermsOfServiceModel model, CancellationToken token = default)
        {
            ThrowIfNull(model, nameof(model));

            var request = ServiceRequest.Put(MasterTermsOfServicePath)
                                        .WithBodyAsJson(model)
                                        .Build();

            return await AsJson<MasterTermsOfServiceModel>(request, token).ConfigureAwait(false);
        }
        #endregion

        #region private helpers
        /// <summary>
        /// Parses the http response message content as JSON
        /// </summary>
        /// <typeparam name="T">The JSON object type to return</typeparam>
        /// <param name="request">The http request to perform</param>
        /// <param name="token"> A fresh cancellation token to allow cancelling async tasks </param>
        /// <exception cref="RegistryException">If there is an error processing this request</exception>
        /// <returns>An instance of the JSON object of the requested type</returns>
        private async Task<T> AsJson<T>(IServiceRequest request, CancellationToken token = default)
            where T : class
        {
            // Every failure leaves this method as a RegistryException, so callers need to catch
            // only that one type.
            try
            {
                var response = await ReturnRaw(request, token).ConfigureAwait(false);
                var responseString = default(string);
                
                if (response.IsSuccessStatusCode)
                {
                    // The body is read as a string first so an empty success body can give null
                    // instead of failing in the JSON parser.
                    responseString = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    if (string.IsNullOrEmpty(responseString))
                    {
                        // Because T is constrained to a class, default here is null, which the get
                        // methods pass on as "nothing stored".
                        return default;
                    }
                    return JsonSerializer.Deserialize<T>(responseString, ServiceRequest.JsonOptions);
                }

                // The reason phrase, not the body, becomes the message; the body is kept
                // separately as details.
                var message = TranslateReasonPhrase<T>(response.ReasonPhrase);
                // With no content the details come from a resource string, so the exception always
                // carries a details text.
                var details = response.Content is null ? Resources.NoContent : await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                
                throw new RegistryException(message, details, response.StatusCode);
            }
            catch (RegistryException)
            { 
                // Rethrown bare so the exception raised just above keeps its message and status,
                // rather than being rewrapped by the general catch below.
                throw; 
            }
            catch (HttpRequestException exception)
            {
                // Transport failures keep their own message and status through the extension
                // helpers.
                throw new RegistryException(exception.Message, exception.GetDetails(), exception.GetStatusCode());
            }
            catch (Exception exception)
            {
                // Anything else, including a JSON parse failure or a cancelled token, is reported
                // as ServiceUnavailable with the original message as details.
                throw new RegistryException(nameof(HttpStatusCode.ServiceUnavailable), exception.Message, HttpStatusCode.ServiceUnavailable);
            }  
        }
        
        /// <summary>
        /// Validates the HttpResponseMessage and returns an empty task.
        /// </summary>
        /// <param name="request">The http request to perform</param>
        /// <param name="token"> A fresh cancellation token to allow cancelling async tasks </param>
        /// <exception cref="Exception">If there is an error processing this request</exception>
        /// <returns>A task that will return the HttpResponseMessage</returns>
        private async Task<HttpResponseMessage> AsDiscard(IServiceRequest request, CancellationToken token = default)
        {
            try
            {
                // The response is handed back on success; its body is never read here.
                var response = await ReturnRaw(request, token).ConfigureAwait(false);
                if (response.IsSuccessStatusCode)
                {
                    return response;
                }

                // The non-generic overload is used because there is no result type to supply.
                var message = TranslateReasonPhrase(response.ReasonPhrase);
                var details = response.Content is null ? Resources.NoContent : await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                throw new RegistryException(message, details, response.StatusCode);
            }
            catch (RegistryException)
            {
                // Same ordering as AsJson: this catch must stay ahead of the general one or typed
                // errors would turn into ServiceUnavailable.
                throw;
            }
            catch (HttpRequestException exception)
            {
                throw new RegistryException(exception.Message, exception.GetDetails(), exception.GetStatusCode());
            }
            catch (Exception exception)
            {
                throw new RegistryException(nameof(HttpStatusCode.ServiceUnavailable), exception.Message, HttpStatusCode.ServiceUnavailable);
            }
        }

        /// <summary>
        ///  Translates the JSON object reason value into a human friendly string
        ///
        ///  Although an error can be returned as a JSON object there are errors in conveying this
        ///  information so when parsing the JSON, null may be returned. This method will convert a
        ///  JSON object reason value into a human friendly string.
        /// </summary>
        /// <param name="reasonPhrase">Reason codes conveyed in the header values</param>
        /// <returns>A human friendly string</returns>
        internal static string TranslateReasonPhrase<T>(string reasonPhrase) where T : class
        {
            // Only the two known codes are mapped; any other phrase, including null, is returned
            // unchanged. T does not affect the result.
            return reasonPhrase switch
            {
                "InvalidRequest"     => Resources.UnableToValidateRequest,
                "ServiceUnavailable" => Resources.UnableToProcessRequest,
                _                    => reasonPhrase
            };
        }

        /// <summary>
        ///  Translates the JSON object reason value into a human friendly string
        ///
        ///  Although an error can be returned as a JSON object there are errors in conveying this
        ///  information so when parsing the JSON, null may be returned. This method will convert a
        ///  JSON object reason value into a human friendly string.
        /// </summary>
        /// <param name="reasonPhrase">Reason codes conveyed in the header values</param>
        /// <returns>A human friendly string</returns>
        internal static string TranslateReasonPhrase(string reasonPhrase)
        {
            // Same mapping as the generic overload; the two must be kept in step.
            return reasonPhrase switch
            {
                "InvalidRequest"     => Resources.UnableToValidateRequest,
                "ServiceUnavailable" => Resources.UnableToProcessRequest,
                _                    => reasonPhrase
            };
        }
        #endregion
    }
}
