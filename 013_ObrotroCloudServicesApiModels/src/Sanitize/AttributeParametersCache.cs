using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Reflection;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc.Controllers;
using Microsoft.AspNetCore.Mvc.Filters;

namespace Obrotro.CloudServices.ApiModels.Sanitize
{
    public sealed class AttributeParametersCache
    {
        /// <summary>
        /// Keyed by HTTP method and action descriptor id, so routes whose path carries values share
        /// one entry per action.
        /// </summary>
        private readonly ConcurrentDictionary<Tuple<string, string>, List<AttributeParameter>> _cache = new ConcurrentDictionary<Tuple<string, string>, List<AttributeParameter>>();

        /// <summary>
        /// A parameter qualifies if it or any public property of its type carries T.
        /// </summary>
        public List<AttributeParameter> GetParametersMarketWith<T>(ActionExecutingContext actionContext) where T : Attribute
        {
            // As we store this list, we cannot store actionContext itself as we should not cache Http.Context
            Tuple<string, string> key = new Tuple<string, string>(actionContext.HttpContext.Request.Method, actionContext.ActionDescriptor.Id);
            // Entries are never evicted or refreshed, so the first result for a method and action is
            // kept for the process lifetime.
            if (_cache.TryGetValue(key, out List<AttributeParameter> value))
            {
                return value;
            }

            // Create the new item
            List<AttributeParameter> valueToCache =
                actionContext.ActionDescriptor.Parameters.Where(
                    p =>
                    (p is ControllerParameterDescriptor && ((ControllerParameterDescriptor)p).ParameterInfo.GetCustomAttributes<T>().Any())
                    || p.ParameterType.GetProperties().Any(ip => ip.GetCustomAttributes<T>().Any()))
                    .Select(
                        p =>
                        new AttributeParameter
                        {
                            Name = p.Name,
                            ValidationAttributes = (ICollection<ValidationAttribute>)p.ParameterType.GetCustomAttributes(typeof(ValidationAttribute))
                        })
                    .ToList();

            // Set the cache
            _cache.TryAdd(key, valueToCache);

            return valueToCache;
        }

        public Uri GetRequestUri(HttpRequest request)
        {
            // Built from the request parts without decoding.
            return new Uri(request.Scheme + "://" + request.Host.ToUriComponent() + request.PathBase.ToUriComponent() + request.Path.ToUriComponent() + request.QueryString.ToUriComponent());
        }
    }
}
