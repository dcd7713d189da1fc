/*
 * With no argument, runs the agent system as a Windows service. With one argument, it either
 * prints help or runs the same service in the console until ENTER is pressed.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Reflection;
using System.ServiceProcess;

namespace Obrotro.CloudServices.AgentSystem
{
    internal sealed class Program
    {
        private static void Main(string[] args)
        {
            if (args.Length != 0)
            {
                // A blank single argument is rejected as well, so it never reaches the switch.
                if (args.Length > 1 || string.IsNullOrWhiteSpace(args[0]))
                {
                    Console.Error.WriteLine("Invalid number of arguments provided. Use /H for help.");
                    return;
                }

                RunWithArgument(args[0]);
                return;
            }

            ServiceBase.Run(new AgentSystemService());
        }

        private static void RunWithArgument(string argument)
        {
            // Upper-cased so "/i" and "/Interactive" match.
            switch (argument.ToUpperInvariant())
            {
                case "/I":
                case "/INTERACTIVE":
                    RunAsInteractive();
                    break;

                case "/H":
                case "/HELP":
                case "/?":
                    PrintHelp();
                    break;

                default:
                    Console.Error.WriteLine("Unrecognized command line argument: " + argument + ". Use /H for help.");
                    break;
            }
        }

        [Localizable(false)]
        private static void PrintHelp()
        {
            Console.WriteLine($"Obrotro Workspace Services Agent System (v{Assembly.GetExecutingAssembly().GetName().Version}).");
            Console.WriteLine("Supported arguments: /I /INTERACTIVE, /H /HELP");
        }

        [Localizable(false)]
        private static void RunAsInteractive()
        {
            PrintHelp();

            // The pause lets a debugger be attached first; it is skipped when one already is.
            if (!Debugger.IsAttached)
            {
                Console.WriteLine("Press ENTER to start.");
                Console.ReadLine();
            }

            try
            {
                using (var service = new AgentSystemService { IsConsole = true })
                {
                    Console.WriteLine("Starting services.");
                    // Start runs OnStart in console mode; failures on its background startup task
                    // are printed by the service, not caught here.
                    service.Start();
                    Console.WriteLine("Press ENTER to close.");
                    Console.ReadLine();
                    // Stop runs OnStop, which cancels the host and allows ShutdownSeconds before
                    // the using block disposes the service.
                    service.Stop();
                }
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e);
                // A failure in setup or stop sets the process exit code to the exception's
                // HResult.
                Environment.ExitCode = e.HResult;
            }
        }
    }
}
