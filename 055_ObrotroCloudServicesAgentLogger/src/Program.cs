/*
 * Chooses the run mode from the command line. With no arguments, it installs ServiceWebProxy as
 * the default web proxy and hands an AgentLoggerService to the service control manager. With one
 * argument, it either prints help or runs the service interactively in the console until ENTER is
 * pressed. Any other argument count, or a blank argument, is rejected with a message on standard
 * error.
 */
using System;
using System.ComponentModel;
using System.Net;
using System.Reflection;
using System.ServiceProcess;

using Obrotro.CloudServices.AgentFoundation.OnPremiseCommon;

namespace Obrotro.CloudServices.AgentLogger
{
    internal class Program
    {
        private static void Main(string[] args)
        {
            if (args.Length > 0)
            {
                // For example, "/I /H" or a single whitespace argument ends here without running
                // anything.
                if (args.Length > 1 || string.IsNullOrWhiteSpace(args[0]))
                {
                    Console.Error.WriteLine("Invalid number of arguments provided. Use /H for help.");
                    return;
                }

                RunWithArgument(args[0]);
                return;
            }

            // Set only in service mode; the interactive path keeps the existing default proxy.
            WebRequest.DefaultWebProxy = new ServiceWebProxy();
            AgentLoggerService service = new AgentLoggerService();
            ServiceBase.Run(service);
        }

        [Localizable(false)]
        private static void RunWithArgument(string argument)
        {
            // Upper-casing makes the switches case-insensitive, so "/i" and "/help" match.
            switch (argument.ToUpperInvariant())
            {
                case "/H":
                case "/?":
                case "/HELP":
                {
                    PrintHelp();
                    break;
                }
                case "/I":
                case "/INTERACTIVE":
                {
                    RunLoggerAsInteractive();
                    break;
                }
                default:
                {
                    Console.Error.WriteLine("Unrecognized command line argument: "
                                            + argument
                                            + ". Use /H for help.");
                    break;
                }
            }
        }

        // The help info needs to not be localized.
        [Localizable(false)]
        private static void PrintHelp()
        {
            // The version shown is read from the executing assembly's metadata.
            Console.WriteLine($"Obrotro Workspace Services Agent Logger (v{Assembly.GetExecutingAssembly().GetName().Version}).");
            Console.WriteLine("Supported arguments: /I /INTERACTIVE,  /H /HELP");
        }

        // These messages just creates a prompt. No need to translate.
        [Localizable(false)]
        private static void RunLoggerAsInteractive()
        {
            PrintHelp();
            Console.WriteLine("Press ENTER to start.");
            Console.ReadLine();

            try
            {
                // The using block disposes the service, and with it the cancellation source, after
                // Stop returns.
                using (var agentLoggerService = new AgentLoggerService { IsConsole = true })
                {
                    agentLoggerService.Start();
                    Console.WriteLine("Press ENTER to close.");
                    Console.ReadLine();
                    // Stop leads to OnStop, which cancels the host and waits up to ShutdownSeconds
                    // for it.
                    agentLoggerService.Stop();
                }
            }
            catch (Exception exception)
            {
                Console.Error.WriteLine(exception);
                // The exception's HResult becomes the process exit code, so callers of the console
                // run can detect the failure.
                Environment.ExitCode = exception.HResult;
            }
        }
    }
}
