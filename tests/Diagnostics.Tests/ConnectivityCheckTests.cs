/*
 * Tests connectivity checks against real loopback HTTP endpoints, and the file log and
 * script-based check, which need no endpoint. LocalServer answers each request with a fixed status
 * and body after an optional delay, and counts requests so tests can assert how many attempts a
 * check made. ShortTimeoutCheck builds an expectation-driven check with a 200 ms timeout, so a
 * timeout shows without a long wait. Other tests cover labels, the no-op check for a null Service
 * Bus URI, FileBasedLog output and its refusal of a missing folder, and a .ps1 script run by
 * ActiveDirectoryConfigCheck.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Obrotro.CloudServices.ConnectivityCheck;
using Obrotro.CloudServices.ConnectivityCheck.Causes;
using Obrotro.CloudServices.ConnectivityCheck.Checks;
using Obrotro.CloudServices.ConnectivityCheck.Expectations;
using Xunit;

namespace Diagnostics.Tests
{
    public class ConnectivityCheckTests
    {
        /// <summary>A local HTTP endpoint on 127.0.0.1 that answers every request the same way.</summary>
        private sealed class LocalServer : IDisposable
        {
            /// <summary>
            /// Closed by Dispose, which also ends the accept loop below.
            /// </summary>
            private readonly HttpListener _listener = new HttpListener();

            public LocalServer(HttpStatusCode status, string body, TimeSpan delay = default)
            {
                // A TcpListener on port 0 reveals a free port, which is released again so
                // HttpListener can bind it.
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                var port = ((IPEndPoint) probe.LocalEndpoint).Port;
                probe.Stop();

                Uri = new Uri($"http://127.0.0.1:{port}/");
                // HttpListener prefixes must end in a slash, and the AbsoluteUri of this root URI
                // does.
                _listener.Prefixes.Add(Uri.AbsoluteUri);
                _listener.Start();
                Task.Run(async () =>
                {
                    while (_listener.IsListening)
                    {
                        HttpListenerContext context;
                        // GetContextAsync throws once the listener is closed; that exception, or
                        // any other, ends the loop.
                        try { context = await _listener.GetContextAsync(); }
                        catch { return; }
                        // Each request is answered on its own task, so a delayed reply does not
                        // hold up accepting the next one.
                        _ = Task.Run(async () =>
                        {
                            await Task.Delay(delay);
                            // The count goes up only after the delay, and uses Interlocked because
                            // handler tasks run concurrently.
                            Interlocked.Increment(ref _requests);
                            context.Response.StatusCode = (int) status;
                            var bytes = Encoding.UTF8.GetBytes(body);
                            // Writing or closing can fail when the caller has already
                            // disconnected, for example after a client-side timeout. Such failures
                            // are ignored.
                            try
                            {
                                await context.Response.OutputStream.WriteAsync(bytes, 0, bytes.Length);
                                context.Response.Close();
                            }
                            catch (Exception) { }
                        });
                    }
                });
            }

            private int _requests;

            /// <summary>
            /// Reads the count kept in _requests, which the handler tasks increment.
            /// </summary>
            public int Requests => _requests;

            public Uri Uri { get; }

            public void Dispose() => _listener.Close();
        }

        private sealed class ShortTimeoutCheck : ExpectationDrivenConnectivityCheck
        {
            /// <summary>
            /// Gives the base class the target URI, a single expectation of status 200, a 200 ms
            /// timeout and two fixed strings. Only the request itself is defined here.
            /// </summary>
            public ShortTimeoutCheck(Uri target)
                : base(target.AbsoluteUri, "local", new IExpectation[] { new StatusCodeExpectation(HttpStatusCode.OK) }, TimeSpan.FromMilliseconds(200), "short")
            {
            }

            /// <summary>
            /// The timeout token goes to GetAsync, so the request is cancelled once the check's
            /// timeout elapses.
            /// </summary>
            protected override Task<HttpResponseMessage> ExecuteRequestAsync(HttpClient client, CancellationToken timeout) =>
                client.GetAsync(Target, timeout);
        }

        [Fact]
        public async Task Workspaces_api_check_passes_on_200_with_true_in_the_body()
        {
            using (var server = new LocalServer(HttpStatusCode.OK, "{\"alive\":true}"))
            {
                var result = await new ConnectivityService().ForWorkspacesApi(server.Uri, "Workspaces").ExecuteAsync(CancellationToken.None);

                Assert.True(result.IsSuccess);
                Assert.Equal(server.Uri.AbsoluteUri, result.Target);
                // One request shows that a pass needs no retry.
                Assert.Equal(1, server.Requests);
            }
        }

        [Fact]
        public async Task A_web_url_check_reports_its_friendly_name_as_the_label()
        {
            using (var server = new LocalServer(HttpStatusCode.OK, "ok"))
            {
                var result = await CheckConnectivity.ForWebUrl(server.Uri, "Workspace portal").ExecuteAsync(CancellationToken.None);

                Assert.Equal("Workspace portal", result.Label);
                Assert.Equal("Connector Web URL Connectivity Check", result.Name);
            }
        }

        [Fact]
        public void A_service_address_format_on_a_services_domain_keeps_its_domain_in_the_label()
        {
            // The first host label becomes a wildcard and the domain is kept.
            Assert.Equal("https://*.cloudservices.example", Label.ConvertServiceFormatUri("https://service.cloudservices.example"));
        }

        [Fact]
        public async Task Blob_storage_check_fails_on_200_after_four_attempts_naming_the_codes()
        {
            using (var server = new LocalServer(HttpStatusCode.OK, "ok"))
            {
                // The blob storage check expects 404 or 400, so a 200 counts as a failure.
                var result = await CheckConnectivity.ForBlobStorage(server.Uri).ExecuteAsync(CancellationToken.None);

                Assert.False(result.IsSuccess);
                Assert.IsType<ExpectationFailureCause>(result.Explanation);
                Assert.Equal("Expected status code NotFound, BadRequest, but the response has status code OK.", result.Explanation.Description);
                // Four requests show that the failed expectation was retried before the check gave
                // up.
                Assert.Equal(4, server.Requests);
            }
        }

        [Fact]
        public async Task A_timed_out_request_fails_at_once_with_the_timeout()
        {
            // The 3 s delay is far past ShortTimeoutCheck's 200 ms timeout.
            using (var server = new LocalServer(HttpStatusCode.OK, "late", TimeSpan.FromSeconds(3)))
            {
                var result = await new ShortTimeoutCheck(server.Uri).ExecuteAsync(CancellationToken.None);

                Assert.False(result.IsSuccess);
                Assert.IsType<TimeoutFailureCause>(result.Explanation);
                // The timeout is reported in seconds, so 200 ms appears as 0.2.
                Assert.Equal("The request timed out after 0.2 seconds.", result.Explanation.Description);
            }
        }

        [Fact]
        public void Null_service_bus_uri_gives_a_check_that_does_nothing()
        {
            Assert.IsType<NopConnectivityCheck>(new ConnectivityService().ForServiceBus(null));
        }

        [Fact]
        public void FileBasedLog_writes_entries_to_its_file()
        {
            // A GUID in the file name keeps runs apart, and the finally block deletes the file.
            var path = Path.Combine(Path.GetTempPath(), "diag-test-" + Guid.NewGuid().ToString("N") + ".log");
            try
            {
                var log = new FileBasedLog(path);
                log.Error("Check {0} failed", "blob");
                // Braces that are not a valid format item, with no arguments, must be written
                // literally rather than throwing.
                log.Information("{not a format}");

                var lines = File.ReadAllLines(path);
                Assert.Equal(2, lines.Length);
                // Only the end of each line is asserted: the level in brackets followed by the
                // formatted message for the error, and just the message for the information entry.
                Assert.EndsWith("[Error] Check blob failed", lines[0]);
                Assert.EndsWith(" {not a format}", lines[1]);
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void FileBasedLog_refuses_a_path_in_a_missing_folder()
        {
            // The folder name is a fresh GUID that is never created, so the directory cannot
            // exist.
            var path = Path.Combine(Path.GetTempPath(), "diag-missing-" + Guid.NewGuid().ToString("N"), "check.log");

            // Assert.Throws matches the exact type, so the constructor must throw System.Exception
            // itself, not a subclass.
            var ex = Assert.Throws<Exception>(() => new FileBasedLog(path));
            Assert.Equal("Directory not found", ex.Message);
        }

        [Fact]
        public async Task Active_directory_check_runs_its_script_with_the_client_credentials()
        {
            var script = Path.Combine(Path.GetTempPath(), "diag-ad-" + Guid.NewGuid().ToString("N") + ".ps1");
            // The script takes clientId and clientSecret. It throws unless the secret is
            // 'secret-of-' followed by the id; otherwise it outputs 'configured'.
            File.WriteAllText(script, "param([string]$clientId, [string]$clientSecret)\n" +
                                      "if ($clientSecret -ne 'secret-of-' + $clientId) { throw \"Client $clientId is not configured\" }\n" +
                                      "'configured'\n");
            try
            {
                // The same script runs once with the matching secret and once with a wrong one.
                var ok = await new ActiveDirectoryConfigCheck("app1", "secret-of-app1", script).ExecuteAsync(CancellationToken.None);
                var bad = await new ActiveDirectoryConfigCheck("app1", "wrong", script).ExecuteAsync(CancellationToken.None);

                // The description is used as the assert message, so an unexpected failure shows
                // its cause.
                Assert.True(ok.IsSuccess, ok.Explanation?.Description);
                Assert.False(bad.IsSuccess);
                // The text thrown by the script becomes the check's failure description.
                Assert.Equal("Client app1 is not configured", bad.Explanation.Description);
            }
            finally
            {
                File.Delete(script);
            }
        }
    }
}
