/*
 * Turns every request made through a service client into either a typed result or a
 * CustomerException. Each public method sends the request with the client's ReturnRaw and can
 * treat a 404 as an empty result. It then passes the response through ResponseOrException, which
 * throws on any non-success status. Any other exception raised along the way, whether transport,
 * deserialization, conversion or cancellation, is rethrown as a CustomerException with status 503.
 * The exception filter lets CustomerExceptions pass through with their original status. The public
 * methods differ only in what they read from a successful response.
 */
using Obrotro.CloudServices.AspNetCore.ApiClient;
using Obrotro.CloudServices.Customers.ApiClient.Models;
using Obrotro.CloudServices.Customers.ApiClient.Properties;
using Obrotro.CloudServices.ServiceRuntime.ApiClient;
using System;
using System.Globalization;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading;
using System.Threading.Tasks;

namespace Obrotro.CloudServices.Customers.ApiClient
{
    public class ClientExWrapper<TClient> where TClient : ServiceClient<TClient>, IDisposable
    {
        private readonly ServiceClient<TClient> _client;

        /// <summary>
        /// Initializes a new instance of the <see cref="ClientExWrapper{TClient}"/> class.
        /// </summary>
        /// <param name="client">The client.</param>
        public ClientExWrapper(ServiceClient<TClient> client)
        {
            // There is no null check here, so a null client fails only at the first call, where
            // the NullReferenceException is caught and rethrown as a 503 CustomerException.
            _client = client;
        }

        /// <summary>
        /// Attempts the remote request and ignores the result
        /// </summary>
        public async Task AsDiscard(IServiceRequest request, bool ignoreNotFound = false, CancellationToken token = default)
        {
            try
            {
                var response = await _client.ReturnRaw(request, token)
                        .ConfigureAwait(false);

                // The 404 check must come before ResponseOrException, or a missing resource would
                // be thrown. With ignoreNotFound false, a 404 is thrown with its own status rather
                // than 503.
                if (ignoreNotFound && response.StatusCode == HttpStatusCode.NotFound)
                {
                    return;
                }

                // The returned response is not used; this call is kept only so that a non-success
                // status throws.
                await ResponseOrException(response);
            }
            catch (Exception ex) when (ex is not CustomerException)
            {
                // An HttpRequestException that has an inner exception reports the inner message.
                // Every other exception, including cancellation and parse errors, uses its own
                // message.
                var message = ex is HttpRequestException && ex.InnerException != null ? ex.InnerException.Message : ex.Message;
                // Reason stays null here, while server errors carry the reason phrase. The message
                // doubles as Detail, and the status is fixed at 503 whatever the cause.
                throw new CustomerException(null, message, message, HttpStatusCode.ServiceUnavailable, ex.InnerException);
            }
        }

        /// <summary>
        /// Retrieves the response as a string
        /// </summary>
        public async Task<T> AsValue<T>(IServiceRequest request, ReturnStyle returnStyle = default, CancellationToken token = default)
            where T : IConvertible
        {
            // AsValue has no ignoreNotFound option, so a 404 always throws. For example, a body of
            // "42" with T = int yields 42, while a body of "abc" fails conversion.
            try
            {
                // Convert.ChangeType uses the invariant culture, so a numeric or date body is parsed
                // regardless of local formatting; a FormatException here is rewrapped as 503 below.
                return (T)Convert.ChangeType(
                    await (await ResponseOrException(await _client.ReturnRaw(request, token)
                            .ConfigureAwait(false)))
                        .Content.ReadAsStringAsync().ConfigureAwait(false), typeof(T), CultureInfo.InvariantCulture);
            }
            catch (Exception ex) when (ex is not CustomerException)
            {
                var message = ex is HttpRequestException && ex.InnerException != null ? ex.InnerException.Message : ex.Message;
                throw new CustomerException(null, message, message, HttpStatusCode.ServiceUnavailable, ex.InnerException);
            }
        }

        /// <summary>
        /// returns an response
        /// </summary>
        public async Task<HttpResponseMessage> AsRaw(IServiceRequest request, bool ignoreNotFound = false, CancellationToken token = default)
        {
            try
            {
                var response = await _client.ReturnRaw(request, token).ConfigureAwait(false);

                if (ignoreNotFound && response.StatusCode == HttpStatusCode.NotFound)
                {
                    // A null result means 404 when ignoreNotFound is set, so callers must check
                    // for it. The response is returned undisposed, and the caller owns it.
                    return null;
                }

                return await ResponseOrException(response);
            }
            catch (Exception ex) when (ex is not CustomerException)
            {
                var message = ex is HttpRequestException && ex.InnerException != null ? ex.InnerException.Message : ex.Message;
                throw new CustomerException(null, message, message, HttpStatusCode.ServiceUnavailable, ex.InnerException);
            }
        }

        /// <summary>
        /// Retrieves the response from the provided request as Json
        /// </summary>
        public async Task<T> AsJson<T>(IServiceRequest request, bool ignoreNotFound = false, CancellationToken token = default)
            where T : class
        {
            try
            {
                var response = await _client.ReturnRaw(request, token).ConfigureAwait(false);

                if (ignoreNotFound && response.StatusCode == HttpStatusCode.NotFound)
                {
                    // Because T is constrained to class, this is null.
                    return default(T);
                }

                response = await ResponseOrException(response);
                // A body that is not valid JSON for T goes to the catch below and becomes a 503. A
                // literal JSON null body yields null.
                return await response.Content.ReadFromJsonAsync<T>(ServiceRequest.JsonOptions).ConfigureAwait(false);
            }
            catch (Exception ex) when (ex is not CustomerException)
            {
                var message = ex is HttpRequestException && ex.InnerException != null ? ex.InnerException.Message : ex.Message;
                throw new CustomerException(null, message, message, HttpStatusCode.ServiceUnavailable, ex.InnerException);
            }
        }

        /// <summary>
        /// Behaves like AsJson, but also returns the consistency token header from a successful
        /// response. T has no class constraint, so a 404 yields a null wrapper rather than a
        /// default value.
        /// </summary>
        public async Task<ExtendedResponse<T>> AsJsonWithToken<T>(IServiceRequest request, bool ignoreNotFound = false, CancellationToken token = default)
        {
            try
            {
                var response = await _client.ReturnRaw(request, token).ConfigureAwait(false);

                if (ignoreNotFound && response.StatusCode == HttpStatusCode.NotFound)
                {
                    return null;
                }

                response = await ResponseOrException(response);
                var value = await response.Content.ReadFromJsonAsync<T>(ServiceRequest.JsonOptions).ConfigureAwait(false);

                // SessionConsistencyToken is null when the header is absent. When the header has
                // several values, the first is taken.
                return new ExtendedResponse<T>() {
                    Response = value,
                    SessionConsistencyToken = ConsistencyTokenHelpers.GetFromHeaders(response)
                };
            }
            catch (Exception ex) when (ex is not CustomerException)
            {
                var message = ex is HttpRequestException && ex.InnerException != null ? ex.InnerException.Message : ex.Message;
                throw new CustomerException(null, message, message, HttpStatusCode.ServiceUnavailable, ex.InnerException);
            }
        }

        /// <summary>
        /// Successful responses are returned unchanged. A failure throws a CustomerException
        /// carrying the raw reason phrase as Reason, a mapped message and the body text as Detail.
        /// </summary>
        private static async Task<HttpResponseMessage> ResponseOrException(HttpResponseMessage response)
        {
            if (!response.IsSuccessStatusCode)
            {
                var message = ConvertReasonPhraseToMessage(response.ReasonPhrase);
                // If the body cannot be read, the resulting exception reaches the caller's catch
                // and becomes a 503.
                var detail = response.Content == null ? Resources.NoContent : await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                throw new CustomerException(response.ReasonPhrase, message, detail, response.StatusCode, null);
            }
            return response;
        }

        /// <summary>
        /// Maps the service's reason-phrase codes to resource messages. For example, SaveFailed,
        /// StorageFailed and ServiceUnavailable all map to UnableToProcessRequest. Unknown phrases
        /// are returned as they are, and a null phrase matches no case, so it returns null.
        /// </summary>
        private static string ConvertReasonPhraseToMessage(string reasonPhrase)
        {
            switch (reasonPhrase)
            {
                case CustomerErrors.CustomerIdInUse:
                    return Resources.CustomerIdInUse;
                case CustomerErrors.CustomerNotFound:
                    return Resources.CustomerNotFound;
                case CustomerErrors.SaveFailed:
                    return Resources.UnableToProcessRequest;
                case CustomerErrors.PlatformNotificationFailed:
                    return Resources.OneOrMoreServicesUnableToProcessRequest;
                case CustomerErrors.InvalidRequest:
                    return Resources.UnableToValidateRequest;
                case CustomerErrors.OnboardingNotFound:
                    return Resources.OnboardingNotFound;
                case CustomerErrors.OnboardingDataMissing:
                    return Resources.OnboardingDataMissing;
                case CustomerErrors.OrgIdInUse:
                    return Resources.OrgIdInUse;
                case CustomerErrors.StorageFailed:
                    return Resources.UnableToProcessRequest;
                case CustomerErrors.MailFailed:
                    return Resources.UnableToSendMailNotification;
                case CustomerErrors.ServiceUnavailable:
                    return Resources.UnableToProcessRequest;
                default:
                    return reasonPhrase;
            }
        }
    }
}
