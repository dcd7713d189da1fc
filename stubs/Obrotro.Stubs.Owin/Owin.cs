// Stand-in for OWIN's IAppBuilder (package Owin) and Web API's UseWebApi extension (Microsoft.AspNet.WebApi.Owin): the
// application builder that a startup method configures, and the call that adds Web API to it.
using System;
using System.Collections.Generic;
using System.Web.Http;

namespace Owin
{
    /// <summary>The application a startup method builds: its properties, which the host reads when it serves requests.</summary>
    public interface IAppBuilder
    {
        IDictionary<string, object> Properties { get; }
    }

    public static class WebApiAppBuilderExtensions
    {
        /// <summary>Key under which the Web API configuration is kept in <see cref="IAppBuilder.Properties"/>.</summary>
        internal const string HttpConfigurationKey = "webapi.HttpConfiguration";

        /// <summary>Serves the routes and controllers of <paramref name="configuration"/> from this application.</summary>
        public static IAppBuilder UseWebApi(this IAppBuilder builder, HttpConfiguration configuration)
        {
            if (builder == null) throw new ArgumentNullException(nameof(builder));
            builder.Properties[HttpConfigurationKey] = configuration ?? throw new ArgumentNullException(nameof(configuration));
            return builder;
        }
    }

    internal sealed class AppBuilder : IAppBuilder
    {
        public IDictionary<string, object> Properties { get; } = new Dictionary<string, object>(StringComparer.Ordinal);
    }
}
