using System;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Obrotro.CloudServices.SetupTools.Setup.AuthTokenProvider.Environment;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using Obrotro.CloudServices.SetupTools.Setup.MetaInstaller;

namespace Obrotro.CloudServices.SetupTools.Setup.AuthTokenProvider.Agents.WebBrowser
{
    /// <summary>
    ///     Class used to open the default web browser and prompt for cloud credentials
    /// </summary>
    public sealed class WinWebBrowser : IDisposable
    {
        /// <summary>
        ///     Track whether Dispose has been called, to avoid duplicate object cleanup
        /// </summary>
        private bool _disposed = false;

        /// <summary>
        ///     An instanced variable that holds a reference to the AsyncAuthEnvironment singleton
        /// </summary>
        private readonly AsyncAuthEnvironment _asyncAuthEnvironment;

        /// <summary>
        ///     An instance variable that holds a reference to the logger instance passed in via constructor
        /// </summary>
        private readonly IInstallationManagerDiagnostics _logger;

        /// <summary>
        ///     An instance variable containing an array of references to the browser processes instantiated to prompt for
        ///     credentials
        /// </summary>
        private Process[] _browserProcesses;

        /// <summary>
        ///     Delayed initialization constructor, does not instantiate or start any processes.
        /// </summary>
        /// <param name="logger">The logging instance to be used for logging this class' operations</param>
        public WinWebBrowser(IInstallationManagerDiagnostics logger) : this(null, null, logger, false)
        {
            // The chained constructor passes start = false, so no browser opens and
            // _browserProcesses stays null until Start is called.
            _logger = logger;
        }

        /// <summary>
        ///     Default constructor, opens a browser and instantiates web process references.
        /// </summary>
        /// <param name="authUriFormat">
        ///     The authentication URI string formatter, pulled from the Installation Manager resource table
        /// </param>
        /// <param name="redirectUri">The locally running Owin Web API endpoint to redirect to, instantiated by this instance</param>
        /// <param name="logger">The logging instance to be used for logging this class' operations</param>
        /// <param name="start">True by default. Set to false to instantiate without starting a browser.</param>
        public WinWebBrowser(string authUriFormat, Uri redirectUri, IInstallationManagerDiagnostics logger, bool start = true)
        {
            // The shared singleton is the one the controller signals, so a browser failure reaches
            // the same subscribers as a received token.
            _asyncAuthEnvironment = AsyncAuthEnvironment.Instance;
            _logger = logger;

            if (start)
            {
                Start(authUriFormat, redirectUri);
            }
        }

        /// <summary>
        ///     Checks each browser process reference saved by this instance to see if its main window is running and not
        ///     due to end.
        /// </summary>
        /// <returns>True if the main window for any process is alive, false if all processes have ended.</returns>
        public bool IsBrowserRunning()
        {
            // Before Start has run, the array is null and is treated as empty, so the result is
            // false.
            foreach (var p in _browserProcesses ?? Array.Empty<Process>())
            {
                try
                {
                    // A process counts only while it is alive and has a main window. A failure
                    // reading it, for example when it exits between the two checks, is logged and
                    // that process is skipped.
                    if (!p.HasExited && p.MainWindowHandle != IntPtr.Zero)
                    {
                        return true;
                    }
                }
                catch (Exception e)
                {
                    _logger?.Log(LogLevel.Error, $"Error checking process {p.ProcessName}: {e.Message}");
                }
            }

            _logger?.Log(LogLevel.Standard, "No running browser found.");

            return false;
        }

        /// <summary>
        ///     Formats authentication URI string with the local redirect URI, starts the web browser, creates shell
        ///     process references and advances
        ///     the pointer.
        /// </summary>
        /// <param name="authUriFormat">The authentication server URI string formatter</param>
        /// <param name="redirectUri">The locally running Owin Web API endpoint instantiated by this instance</param>
        public void Start(string authUriFormat, Uri redirectUri)
        {
            // authUriFormat needs a {0} placeholder. The redirect Uri goes in as its ToString
            // text, with no extra URL encoding.
            var url = string.Format(authUriFormat, redirectUri);
            var error = string.Empty;
            // Shell execute opens the URL with the default handler, which is usually the default
            // browser.
            var pStartInfo = new ProcessStartInfo
            {
                FileName = url,
                UseShellExecute = true,
            };

            try
            {
                var process = Process.Start(pStartInfo);

                if (process != null)
                {
                    var processName = process.ProcessName;

                    // Delay gives the process time to get the handle to the main browser window
                    Task.Delay(5000).Wait();

                    // This collects every process with that name that has a window, including
                    // browser windows opened earlier. IsBrowserRunning stays true while any of
                    // them is open. The wait above blocks the calling thread for 5 seconds.
                    _browserProcesses = Process.GetProcessesByName(processName).Where(proc => proc.MainWindowHandle != IntPtr.Zero).ToArray();

                    return;
                }

                // The shell handed the address to an already running browser, so no new process is returned
                _logger?.Log(LogLevel.Standard, "Web browser opened by an existing process.");

                // With no process handle, IsBrowserRunning returns false at once even though a
                // browser may be showing the page. No failure event is raised here.
                _browserProcesses = Array.Empty<Process>();

                return;
            }
            catch (Exception e)
            {
                error = e.Message;
            }

            // This is reached only after an exception from Process.Start.
            _logger?.Log(LogLevel.Error, $"Unable to start web browser: {error}");

            _browserProcesses = Array.Empty<Process>();

            // The failure goes out through the same event as a token, with a null code, so waiting
            // subscribers still get a result.
            _asyncAuthEnvironment.TriggerTokenReceivedEvent(this, new AuthorizationModel(null, AuthTokenStatus.BrowserNotOpened));
        }

        /// <summary>
        ///     Release allocated resources, close process references.
        /// </summary>
        public void Dispose()
        {
            if (_disposed)
            {
                return;
            }

            _disposed = true;

            // Clean program close
            foreach (var p in _browserProcesses ?? Array.Empty<Process>())
            {
                // This releases only the Process handles. The browser windows stay open.
                p?.Dispose();
            }
        }
    }
}
