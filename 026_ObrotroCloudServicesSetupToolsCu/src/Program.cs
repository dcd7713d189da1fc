using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net;
using Obrotro.CloudServices.SetupTools.Common;

namespace Obrotro.CloudServices.SetupTools.CustomActions
{
    public static class Program
    {
        /// <summary>
        /// Main method of class Program.
        /// </summary>
        /// <param name="args">The command line arguments.</param>
        /// <returns>A result code as an integer.</returns>
        [STAThread]
        public static int Main(string[] args)
        {
            try
            {
                try
                {
                    Console.WriteLine("Obrotro Cloud Services Custom Actions");
                    Console.WriteLine("Copyright Obrotro Systems, Inc. All rights reserved.");

                    var commandLine = CommandLine.Parse(args);

                    // Invalid arguments return -1 before the log file is created, so nothing is
                    // logged for this case.
                    if (!commandLine.IsValid)
                    {
                        ShowUsage();
                        return LocalResultCodes.InvalidCommandLine;
                    }

                    // Must run before any action issues web requests so the system proxy
                    // authenticates with the current user's credentials.
                    SetProxyToUseCredentials();

                    var context = Context.Create(commandLine);
                    context.Execute();

                    // Zero unless the action changed it, for example 1729 from a configuration
                    // failure.
                    return context.ExitCode;
                }
                catch (Exception ex)
                {
                    // Make sure any unhandled exceptions are written to the console
                    Console.WriteLine();
                    Console.WriteLine(ex);
                    Trace.WriteLine(ex);
                    // Rethrown so the outer handlers turn it into an exit code after it has been
                    // printed.
                    throw;
                }
            }
            catch (Win32Exception winex)
            {
                // A Win32Exception's error code becomes the process exit code; any other exception
                // gives -2.
                return winex.NativeErrorCode;
            }
            catch (Exception)
            {
                return LocalResultCodes.Exception;
            }
        }

        /// <summary>
        /// The local result codes, used when returning possible values past 0.
        /// </summary>
        private static class LocalResultCodes
        {
            /// <summary>
            /// The command line passed in was invalid.
            /// </summary>
            public const int InvalidCommandLine = -1;

            /// <summary>
            /// The operation failed with an exception of some kind.
            /// </summary>
            public const int Exception = -2;
        }

        /// <summary>
        /// Displays the application usage to the console.
        /// </summary>
        private static void ShowUsage()
        {
            Console.WriteLine();
            Console.WriteLine("The command line is invalid.");
            Console.WriteLine();
            Console.WriteLine("Usage: {0} Action=ActionName LogPath=LogPath [ActionParameters]", Path.GetFileNameWithoutExtension(Environment.GetCommandLineArgs()[0]));
        }

        /// <summary>
        /// Sets the proxy to use the default credentials.
        /// </summary>
        private static void SetProxyToUseCredentials()
        {
            var defaultProxy = WebRequest.GetSystemWebProxy();
            defaultProxy.Credentials = CredentialCache.DefaultNetworkCredentials;
            WebRequest.DefaultWebProxy = defaultProxy;
        }
    }
}
