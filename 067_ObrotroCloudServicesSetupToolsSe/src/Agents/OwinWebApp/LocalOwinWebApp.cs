using System;
using System.Collections.Generic;
using System.Web.Http;
using Microsoft.Owin.Hosting;
using Owin;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using Obrotro.CloudServices.SetupTools.Setup.MetaInstaller;

namespace Obrotro.CloudServices.SetupTools.Setup.AuthTokenProvider.Agents.OwinWebApp
{
    /// <summary>
    ///     A class that starts an Owin WebApp on one of the provided port ranges. Returns the instance URL (Uri).
    /// </summary>
    public sealed class LocalOwinWebApp : IDisposable
    {
        /// <summary>
        ///     Track whether Dispose has been called, to avoid duplicate object cleanup
        /// </summary>
        private bool _disposed = false;

        /// <summary>
        ///     An instance variable that holds a reference to the instantiated Owin Web App
        /// </summary>
        private IDisposable _owinWebApp;

        /// <summary>
        ///     An instance variable, set to the logging object being passed in via the constructor
        /// </summary>
        private readonly IInstallationManagerDiagnostics _logger;

        /// <summary>
        ///     A public readonly status instance variable
        /// </summary>
        public AuthTokenStatus Status { get; private set; }

        /// <summary>
        ///     A public readonly Uri instance variable
        /// </summary>
        public Uri ResultsPageUri { get; private set; }

        /// <summary>
        ///     Default constructor
        /// </summary>
        public LocalOwinWebApp(IInstallationManagerDiagnostics logger)
        {
            // Starts nothing: until StartWebApp runs, Status keeps its default value and
            // ResultsPageUri is null.
            _logger = logger;
        }

        /// <summary>
        ///     Default constructor, starts the WebApp initially when object instantiated.
        /// </summary>
        /// <param name="resultsPageUrlScheme">The string Uri template in which to pass the local open port to be allocated.</param>
        /// <param name="availablePorts">An enumerable that contains the available IPV4 ports that are available for listening.</param>
        public LocalOwinWebApp(string resultsPageUrlScheme, IEnumerable<int> availablePorts, IInstallationManagerDiagnostics logger)
        {
            _logger = logger;
            StartWebApp(resultsPageUrlScheme, availablePorts);
        }

        /// <summary>
        ///     Instantiates the Web App and attempts to start on open port. Defaults to the first port available in the iterator.
        /// </summary>
        /// <param name="resultsPageUrlScheme">The string Uri template</param>
        /// <param name="availablePorts">An enumerable that contains the available IPV4 ports that are available for listening.</param>
        public void StartWebApp(string resultsPageUrlScheme, IEnumerable<int> availablePorts)
        {
            // Reset first, so that an empty port sequence or a failure on every port leaves
            // ServerNotStarted.
            Status = AuthTokenStatus.ServerNotStarted;

            // Ports are tried in the order given, and the first one that starts ends the loop.
            foreach (var port in availablePorts)
            {
                try
                {
                    ResultsPageUri = new Uri(string.Format(resultsPageUrlScheme, port));

                    _owinWebApp = WebApp.Start(ResultsPageUri?.ToString(), Configure);

                    Status = AuthTokenStatus.Successful;

                    return;
                }
                catch (Exception e) // Cannot reserve port
                {
                    // ResultsPageUri keeps the last address tried even when every port fails, so
                    // callers must check Status rather than test the Uri for null.
                    _logger?.Log(LogLevel.Error, $"Web app failed to start at url: {ResultsPageUri} \n{e.Message}");
                }
            }
        }

        /// <summary>
        ///     Configuration method that configures the endpoint routes.
        /// </summary>
        /// <param name="appBuilder">An instance of the Owin.IAppBuilder interface</param>
        private static void Configure(IAppBuilder appBuilder)
        {
            var config = new HttpConfiguration();

            // The empty template matches only the root path, which sends every callback there to
            // AuthorizationController.Get.
            config.Routes.MapHttpRoute(
                name: "DefaultApi",
                routeTemplate: string.Empty,
                defaults: new { controller = "Authorization", action = "Get" });

            appBuilder.UseWebApi(config);
        }

        /// <summary>
        ///     Closes the Web app.
        /// </summary>
        public void Dispose()
        {
            // A second Dispose does nothing. The first stops the listener and frees its port.
            if (_disposed)
            {
                return;
            }

            _disposed = true;

            _owinWebApp?.Dispose();
        }
    }
}
