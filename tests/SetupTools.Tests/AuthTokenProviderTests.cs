/*
 * Starts the local sign-in web app that receives the authorization redirect, on ports found free
 * at test time. One test sends a redirect carrying a code and waits for the process-wide
 * AsyncAuthEnvironment event to deliver it, checking the HTML success page. The other test
 * occupies the first listed port and checks that the app moves on to the next.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading.Tasks;
using Obrotro.CloudServices.SetupTools.Setup;
using Obrotro.CloudServices.SetupTools.Setup.AuthTokenProvider.Agents.OwinWebApp;
using Obrotro.CloudServices.SetupTools.Setup.AuthTokenProvider.Environment;
using Xunit;

namespace SetupTools.Tests
{
    public class AuthTokenProviderTests
    {
        private static int FreePort()
        {
            // Binding port 0 lets the operating system pick a free loopback port, which is read
            // back and then released for the caller.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        [Fact]
        public async Task SignInRedirectHandsTheCodeToSetupAndShowsTheSuccessPage()
        {
            // RunContinuationsAsynchronously keeps the awaiting test from running inline on the
            // thread that raises the event.
            var received = new TaskCompletionSource<AuthorizationModel>(TaskCreationOptions.RunContinuationsAsynchronously);
            AsyncAuthEnvironment.TokenReceivedEventHandler handler = (s, e) => received.TrySetResult((AuthorizationModel)e);
            // The event lives on a singleton, so the handler is removed in finally to stop it
            // catching tokens in later tests.
            AsyncAuthEnvironment.Instance.OnTokenReceivedEvent += handler;
            var port = FreePort();

            try
            {
                using (var webApp = new LocalOwinWebApp("http://localhost:{0}", new[] { port }, null))
                using (var client = new HttpClient())
                {
                    Assert.Equal(AuthTokenStatus.Successful, webApp.Status);

                    // The app answers the redirect's code and state query with a page and raises
                    // the event carrying the code.
                    var response = await client.GetAsync(new Uri(webApp.ResultsPageUri, "?code=abc123&state=xyz"));
                    var page = await response.Content.ReadAsStringAsync();
                    // Waits at most ten seconds, so a missed event fails the test instead of
                    // hanging it.
                    var model = await received.Task.WaitAsync(TimeSpan.FromSeconds(10));

                    Assert.Equal(HttpStatusCode.OK, response.StatusCode);
                    Assert.Equal("text/html", response.Content.Headers.ContentType.MediaType);
                    Assert.Contains("Sign-in complete", page);
                    Assert.Equal("abc123", model.Code);
                    Assert.Equal(AuthTokenStatus.Successful, model.Status);
                }
            }
            finally
            {
                AsyncAuthEnvironment.Instance.OnTokenReceivedEvent -= handler;
            }
        }

        [Fact]
        public void WebAppTriesTheNextPortWhenOneIsTaken()
        {
            var busy = new HttpListener();
            var busyPort = FreePort();
            busy.Prefixes.Add($"http://localhost:{busyPort}/");
            busy.Start();
            // Requested after busy has started, so it cannot return busyPort.
            var freePort = FreePort();

            try
            {
                using (var webApp = new LocalOwinWebApp("http://localhost:{0}", new[] { busyPort, freePort }, null))
                {
                    Assert.Equal(AuthTokenStatus.Successful, webApp.Status);
                    // Ports are tried in list order; busyPort cannot be bound, so the app settles
                    // on freePort.
                    Assert.Equal(freePort, webApp.ResultsPageUri.Port);
                }
            }
            finally
            {
                busy.Close();
            }
        }
    }
}
