/*
 * Declares the fluent set-up of a service client. Each With method returns the builder so calls
 * chain, Build yields the configured client, and the builder is itself disposable.
 */
namespace Obrotro.CloudServices.AspNetCore.ApiClient
{
    using System;
    using System.Net.Http;
    using Microsoft.Extensions.Primitives;
    using Polly;

    /// <summary>
    /// The fluent set-up of a <see cref="ServiceClient{TClient}"/>; <see cref="Build"/> gives the
    /// client itself back.
    /// </summary>
    public interface IServiceClientBuilder<TClient> : IDisposable
        where TClient : ServiceClient<TClient>, IDisposable
    {
        /// <summary>
        /// The client's own constructor signs only when both serviceName and key are non-empty;
        /// algorithm may stay null.
        /// </summary>
        IServiceClientBuilder<TClient> WithServiceSigning(string serviceName, string key, string algorithm = null);

        IServiceClientBuilder<TClient> WithInstanceId(string id);

        IServiceClientBuilder<TClient> WithHeader(string name, StringValues value);

        IServiceClientBuilder<TClient> WithBearerToken(string token);

        IServiceClientBuilder<TClient> WithServiceKey(string key);

        IServiceClientBuilder<TClient> WithPolicy(IAsyncPolicy<HttpResponseMessage> policy);

        IServiceClientBuilder<TClient> WithProof(IProofOfIdentityClient client);

        TClient Build();
    }
}
