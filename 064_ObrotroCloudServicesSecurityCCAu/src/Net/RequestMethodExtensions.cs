using System;
using System.Net.Http;

namespace Obrotro.CloudServices.Security.CCAuth.Net
{
    /// <summary>
    /// Exists so that we do not depend on <see cref="HttpMethod"/>.
    /// </summary>
    internal static class RequestMethodExtensions
    {
        /// <summary>
        /// HttpMethod has no static PATCH in this framework, so a single instance is shared and
        /// used for comparisons.
        /// </summary>
        private static readonly HttpMethod Patch = new HttpMethod("PATCH");
    
        /// <summary>
        /// Converts <see cref="HttpMethod"/> into portable <see cref="RequestMethod"/>.
        /// </summary>
        /// <param name="method">HTTP method</param>
        /// <returns>Mapping to <see cref="RequestMethod"/></returns>
        /// <exception cref="ArgumentException"></exception>
        public static RequestMethod ToRequestMethod(this HttpMethod method)
        {
            // HttpMethod equality compares method names, so a new HttpMethod("PATCH") still
            // matches Patch.
            if (method == HttpMethod.Get) return RequestMethod.Get;
            if (method == HttpMethod.Post) return RequestMethod.Post;
            if (method == HttpMethod.Put) return RequestMethod.Put;
            if (method == HttpMethod.Delete) return RequestMethod.Delete;
            if (method == HttpMethod.Options) return RequestMethod.Options;
            if (method == HttpMethod.Head) return RequestMethod.Head;
            if (method == HttpMethod.Trace) return RequestMethod.Trace;
            if (method == Patch) return RequestMethod.Patch;
            // Any method outside these eight, such as CONNECT, throws instead of mapping to a
            // default.
            throw new ArgumentException(nameof(method));
        }
        
        /// <summary>
        /// Converts portable <see cref="RequestMethod"/> into <see cref="HttpMethod"/>.
        /// </summary>
        /// <param name="method">Portable HTTP method</param>
        /// <returns>Mapping to <see cref="System.Net.Http.HttpMethod"/></returns>
        /// <exception cref="ArgumentException"></exception>
        public static HttpMethod ToHttpMethod(this RequestMethod method)
        {
            switch (method)
            {
                case RequestMethod.Get:
                    return HttpMethod.Get;
                case RequestMethod.Post:
                    return HttpMethod.Post;
                case RequestMethod.Put:
                    return HttpMethod.Put;
                case RequestMethod.Delete:
                    return HttpMethod.Delete;
                case RequestMethod.Options:
                    return HttpMethod.Options;
                case RequestMethod.Head:
                    return HttpMethod.Head;
                case RequestMethod.Trace:
                    return HttpMethod.Trace;
                case RequestMethod.Patch:
                    return Patch;
                default:
                    // An undefined enum value, such as a cast integer, throws here.
                    throw new ArgumentException(nameof(method));
            }
        }
    }
}
