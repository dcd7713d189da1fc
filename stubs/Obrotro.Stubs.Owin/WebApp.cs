// Stand-in for Microsoft.Owin.Hosting's WebApp (the OWIN HttpListener self-host): it runs a startup method, then serves
// the Web API routes and ApiController actions that the startup configured, over System.Net.HttpListener.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;
using System.Web;
using System.Web.Http;
using Owin;

namespace Microsoft.Owin.Hosting
{
    public static class WebApp
    {
        /// <summary>
        /// Starts serving <paramref name="url"/> with the application that <paramref name="startup"/> builds. Controllers are
        /// looked up in the assembly that declares <paramref name="startup"/>. Disposing the result stops the server. Throws
        /// when the address cannot be listened on, e.g. because the port is taken.
        /// </summary>
        public static IDisposable Start(string url, Action<IAppBuilder> startup)
        {
            if (url == null) throw new ArgumentNullException(nameof(url));
            if (startup == null) throw new ArgumentNullException(nameof(startup));

            var builder = new AppBuilder();
            // Of all that the startup configures, only the HttpConfiguration stored by UseWebApi
            // is used. Unlike the OWIN pipeline, no other middleware runs, and with no UseWebApi
            // call every request gets 404.
            startup(builder);

            builder.Properties.TryGetValue(WebApiAppBuilderExtensions.HttpConfigurationKey, out object configuration);
            var server = new SelfHostServer(url, (HttpConfiguration)configuration ?? new HttpConfiguration(), startup.Method.DeclaringType.Assembly);
            server.Start();
            return server;
        }
    }

    internal sealed class SelfHostServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly HttpConfiguration _configuration;
        private readonly Assembly _controllerAssembly;
        private readonly string _basePath;

        public SelfHostServer(string url, HttpConfiguration configuration, Assembly controllerAssembly)
        {
            var prefix = url.EndsWith("/", StringComparison.Ordinal) ? url : url + "/";
            _basePath = new Uri(prefix).AbsolutePath;
            _listener.Prefixes.Add(prefix);
            _configuration = configuration;
            _controllerAssembly = controllerAssembly;
        }

        public void Start()
        {
            _listener.Start();
            Task.Run(AcceptLoop);
        }

        public void Dispose()
        {
            if (_listener.IsListening)
            {
                _listener.Stop();
            }

            _listener.Close();
        }

        private async Task AcceptLoop()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await _listener.GetContextAsync().ConfigureAwait(false);
                }
                catch (Exception) when (!_listener.IsListening)
                {
                    return;
                }
                catch (HttpListenerException)
                {
                    return;
                }
                catch (ObjectDisposedException)
                {
                    return;
                }

                _ = Task.Run(() => HandleAsync(context));
            }
        }

        private async Task HandleAsync(HttpListenerContext context)
        {
            try
            {
                using (var response = await DispatchAsync(context.Request).ConfigureAwait(false))
                {
                    await WriteAsync(response, context.Response).ConfigureAwait(false);
                }
            }
            catch (Exception)
            {
                try
                {
                    context.Response.StatusCode = (int)HttpStatusCode.InternalServerError;
                    context.Response.Close();
                }
                catch (Exception)
                {
                    // The client is gone.
                }
            }
        }

        private async Task<HttpResponseMessage> DispatchAsync(HttpListenerRequest request)
        {
            var path = request.Url.AbsolutePath;
            var relativePath = path.StartsWith(_basePath, StringComparison.OrdinalIgnoreCase) ? path.Substring(_basePath.Length) : path;
            var query = HttpUtility.ParseQueryString(request.Url.Query);

            foreach (var route in _configuration.Routes)
            {
                var values = route.Match(relativePath);
                if (values == null || !values.TryGetValue("controller", out object controllerName))
                {
                    continue;
                }

                // Controllers come only from the startup's assembly, and a route whose controller
                // is not found falls through to the next route. Web API searches the loaded
                // assemblies and answers 404 instead.
                var controllerType = _controllerAssembly.GetTypes().FirstOrDefault(t =>
                    typeof(ApiController).IsAssignableFrom(t) && !t.IsAbstract &&
                    string.Equals(t.Name, controllerName + "Controller", StringComparison.OrdinalIgnoreCase));
                if (controllerType == null)
                {
                    continue;
                }

                var actionName = values.TryGetValue("action", out object action) ? action.ToString() : null;
                // An action is found only by a method named exactly as the route's action value or
                // the HTTP verb, so Get matches but GetAll and [HttpGet] methods do not, unlike
                // Web API's prefix and attribute matching. Overloads are not told apart.
                var method = controllerType.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => string.Equals(m.Name, actionName ?? request.HttpMethod, StringComparison.OrdinalIgnoreCase));
                if (method == null)
                {
                    return new HttpResponseMessage(HttpStatusCode.MethodNotAllowed);
                }

                var arguments = method.GetParameters().Select(p => Bind(p, values, query)).ToArray();
                var controller = Activator.CreateInstance(controllerType);
                var result = method.Invoke(controller, arguments);

                if (result is Task task)
                {
                    await task.ConfigureAwait(false);
                    result = task.GetType().IsGenericType ? task.GetType().GetProperty("Result").GetValue(task) : null;
                }

                // A returned object other than HttpResponseMessage becomes an empty 204 here,
                // where Web API would serialize it into a 200 response.
                return result as HttpResponseMessage ?? new HttpResponseMessage(HttpStatusCode.NoContent);
            }

            return new HttpResponseMessage(HttpStatusCode.NotFound);
        }

        /// <summary>
        /// A simple parameter is taken from the route values or the query string by its name; a complex one marked [FromUri]
        /// is created and its settable properties filled from the query string by name, ignoring case.
        /// </summary>
        private static object Bind(ParameterInfo parameter, IDictionary<string, object> routeValues, NameValueCollection query)
        {
            if (IsSimple(parameter.ParameterType))
            {
                var text = routeValues.TryGetValue(parameter.Name, out object routeValue) ? routeValue?.ToString() : GetQueryValue(query, parameter.Name);
                return Convert(text, parameter.ParameterType);
            }

            // A complex parameter without [FromUri] gets null here, where Web API reads it from
            // the request body.
            if (parameter.GetCustomAttribute<FromUriAttribute>() == null)
            {
                return null;
            }

            var model = Activator.CreateInstance(parameter.ParameterType);
            foreach (var property in parameter.ParameterType.GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(p => p.CanWrite && IsSimple(p.PropertyType)))
            {
                var text = GetQueryValue(query, property.Name);
                if (text != null)
                {
                    property.SetValue(model, Convert(text, property.PropertyType));
                }
            }

            return model;
        }

        private static string GetQueryValue(NameValueCollection query, string name)
        {
            var key = query.AllKeys.FirstOrDefault(k => string.Equals(k, name, StringComparison.OrdinalIgnoreCase));
            return key == null ? null : query[key];
        }

        private static bool IsSimple(Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal) || type == typeof(Guid) ||
                   type == typeof(DateTime) || type == typeof(DateTimeOffset) || type == typeof(TimeSpan);
        }

        private static object Convert(string text, Type type)
        {
            if (text == null)
            {
                return type.IsValueType && Nullable.GetUnderlyingType(type) == null ? Activator.CreateInstance(type) : null;
            }

            return TypeDescriptor.GetConverter(type).ConvertFromInvariantString(text);
        }

        private static async Task WriteAsync(HttpResponseMessage message, HttpListenerResponse response)
        {
            response.StatusCode = (int)message.StatusCode;

            foreach (var header in message.Headers)
            {
                response.Headers[header.Key] = string.Join(", ", header.Value);
            }

            if (message.Content != null)
            {
                var body = await message.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                foreach (var header in message.Content.Headers.Where(h => !string.Equals(h.Key, "Content-Length", StringComparison.OrdinalIgnoreCase)))
                {
                    response.Headers[header.Key] = string.Join(", ", header.Value);
                }

                response.ContentLength64 = body.Length;
                await response.OutputStream.WriteAsync(body, 0, body.Length).ConfigureAwait(false);
            }

            response.Close();
        }
    }
}
