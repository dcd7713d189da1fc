// Stand-in for the configuration side of ASP.NET Web API (System.Web.Http in Microsoft.AspNet.WebApi.Core): the route
// table and the [FromUri] parameter attribute.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace System.Web.Http
{
    /// <summary>Configuration of a Web API application: its routes.</summary>
    public class HttpConfiguration
    {
        public HttpRouteCollection Routes { get; } = new HttpRouteCollection();
    }

    /// <summary>A route: a template of literal segments and {name} placeholders, and default values for the names.</summary>
    public sealed class HttpRoute
    {
        internal HttpRoute(string routeTemplate, IDictionary<string, object> defaults)
        {
            RouteTemplate = routeTemplate ?? string.Empty;
            Defaults = defaults;
        }

        public string RouteTemplate { get; }

        public IDictionary<string, object> Defaults { get; }

        /// <summary>
        /// Matches a request path (relative to the application's base path) against the template and returns the route values,
        /// or null when it does not match.
        /// </summary>
        internal IDictionary<string, object> Match(string relativePath)
        {
            var templateSegments = Split(RouteTemplate);
            var pathSegments = Split(relativePath);
            var values = new Dictionary<string, object>(Defaults, StringComparer.OrdinalIgnoreCase);

            if (pathSegments.Length > templateSegments.Length)
            {
                return null;
            }

            for (var i = 0; i < templateSegments.Length; i++)
            {
                var segment = templateSegments[i];
                var isParameter = segment.StartsWith("{", StringComparison.Ordinal) && segment.EndsWith("}", StringComparison.Ordinal);

                if (i >= pathSegments.Length)
                {
                    // A missing segment is fine only for a placeholder that has a default.
                    if (!isParameter || !values.ContainsKey(segment.Substring(1, segment.Length - 2)))
                    {
                        return null;
                    }

                    continue;
                }

                if (isParameter)
                {
                    values[segment.Substring(1, segment.Length - 2)] = Uri.UnescapeDataString(pathSegments[i]);
                }
                else if (!string.Equals(segment, pathSegments[i], StringComparison.OrdinalIgnoreCase))
                {
                    return null;
                }
            }

            return values;
        }

        private static string[] Split(string path) => (path ?? string.Empty).Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
    }

    /// <summary>The routes of an application, tried in the order they were mapped.</summary>
    public sealed class HttpRouteCollection : IEnumerable<HttpRoute>
    {
        private readonly List<KeyValuePair<string, HttpRoute>> _routes = new List<KeyValuePair<string, HttpRoute>>();

        public int Count => _routes.Count;

        internal void Add(string name, HttpRoute route)
        {
            if (_routes.Any(r => r.Key == name))
            {
                throw new ArgumentException($"A route named '{name}' is already in the route collection.", nameof(name));
            }

            _routes.Add(new KeyValuePair<string, HttpRoute>(name, route));
        }

        public IEnumerator<HttpRoute> GetEnumerator() => _routes.Select(r => r.Value).GetEnumerator();

        Collections.IEnumerator Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public static class HttpRouteCollectionExtensions
    {
        /// <summary>Maps a route; <paramref name="defaults"/> is an object whose properties give the default route values.</summary>
        public static HttpRoute MapHttpRoute(this HttpRouteCollection routes, string name, string routeTemplate, object defaults)
        {
            var values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

            if (defaults != null)
            {
                foreach (var property in defaults.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
                {
                    values[property.Name] = property.GetValue(defaults);
                }
            }

            var route = new HttpRoute(routeTemplate, values);
            routes.Add(name, route);
            return route;
        }
    }

    /// <summary>Binds a parameter of a complex type from the query string of the request.</summary>
    [AttributeUsage(AttributeTargets.Parameter)]
    public sealed class FromUriAttribute : Attribute
    {
    }
}
