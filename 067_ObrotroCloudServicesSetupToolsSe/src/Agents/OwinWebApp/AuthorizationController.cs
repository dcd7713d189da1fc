using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Web.Http;
using Obrotro.CloudServices.SetupTools.Setup.AuthTokenProvider.Environment;

namespace Obrotro.CloudServices.SetupTools.Setup.AuthTokenProvider.Agents.OwinWebApp
{
    /// <summary>
    ///     A Web API controller class that handles Http GET requests and triggers the Auth Token received event in the
    ///     environment class, in addition to rendering a success HTML page.
    /// </summary>
    public class AuthorizationController : ApiController
    {
        /// <summary>
        ///     Simple HttpGet request, will listen for incoming connections from the BA engine and render a success page to the
        ///     web browser.
        /// </summary>
        /// <param name="token">The token class, containing the JWT.</param>
        /// <returns>A simple success page.</returns>
        public HttpResponseMessage Get([FromUri] TokenModel token)
        {
            // The token is handed on before the page is built, so subscribers to the shared event
            // run on this request thread and finish before the browser gets any response.
            AsyncAuthEnvironment.Instance.SetToken(token);

            return RenderHtmlPage("success.html");
        }

        /// <summary>
        ///     Renders a simple custom HTML page embedded resource to the browser.
        /// </summary>
        /// <param name="htmlPage">The page name and file extension</param>
        /// <returns>An HttpResponseMessage containing the HTML content</returns>
        private HttpResponseMessage RenderHtmlPage(string htmlPage)
        {
            var assembly = Assembly.GetExecutingAssembly();
            // The resource name has the form "<assembly name>.html.<page>", so the page must be
            // embedded under that exact name.
            using (var stream = assembly.GetManifestResourceStream($"{assembly.GetName().Name}.html.{htmlPage}"))
            {
                var result = new HttpResponseMessage();

                // A missing resource gives a bare 500 with no body, but the token has already been
                // passed on by then.
                if (stream == null)
                {
                    result.StatusCode = HttpStatusCode.InternalServerError;
                    return result;
                }

                using (var sr = new StreamReader(stream))
                {
                    result.Content = new StringContent(sr.ReadToEnd());
                    // This replaces the header StringContent set, so the response carries no
                    // charset parameter.
                    result.Content.Headers.ContentType = new MediaTypeHeaderValue("text/html");

                    return result;
                }
            }
        }
    }
}
