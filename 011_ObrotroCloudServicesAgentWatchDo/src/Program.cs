/*
 * Process entry point that chooses between a service run and a console run. With no arguments it
 * sets a ServiceWebProxy as the default web proxy and hands an AgentWatchDogService to the service
 * control manager. With one argument it runs interactively or prints help. In the interactive run
 * the service is started and stopped around ENTER presses on the console.
 */
using Obrotro.CloudServices.AgentFoundation.OnPremiseCommon;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Net;
using System.Reflection;
using System.ServiceProcess;

namespace Obrotro.CloudServices.AgentWatchDog
{
  internal sealed class Program
  {
    // entry point...
    private static void Main(string[] args)
    {
      if (args.Length != 0)
      {
        // More than one argument, or a single blank one, prints an error and exits without running
        // anything.
        if (args.Length > 1 || string.IsNullOrWhiteSpace(args[0]))
        {
          Console.Error.WriteLine("Invalid number of arguments provided. Use /H for help.");
          return;
        }
        RunWithArgument(args[0]);
      }
      else
      {
        WebRequest.DefaultWebProxy = new ServiceWebProxy();
        ServiceBase.Run(new ServiceBase[1] { new AgentWatchDogService() });
      }
    }

    private static void RunWithArgument(string argument)
    {
      // Matching is case-insensitive, so "/i" and "/Interactive" both select the console run.
      switch (argument.ToUpperInvariant())
      {
        case "/I":
        case "/INTERACTIVE":
          RunAsInteractive(AgentWatchDogMode.Normal);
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
      // The version shown is the executing assembly's version.
      Console.WriteLine(string.Format("Obrotro Workspace Services Agent WatchDog (v{0}).", Assembly.GetExecutingAssembly().GetName().Version));
      Console.WriteLine("Supported arguments: /I /INTERACTIVE, /H /HELP");
    }

    [Localizable(false)]
    private static void RunAsInteractive(AgentWatchDogMode mode)
    {
      PrintHelp();

      // The wait for ENTER is skipped under a debugger so that a debugging session starts at once.
      if (!Debugger.IsAttached)
      {
        Console.WriteLine("Press ENTER to start.");
        Console.ReadLine();
      }

      try
      {
        using (var service = new AgentWatchDogService { IsConsole = true, AgentWatchDogMode = mode })
        {
          Console.WriteLine("Starting services.");
          service.Start();
          Console.WriteLine("Press ENTER to close.");
          Console.ReadLine();
          // Stop goes through ServiceBase into OnStop, which cancels the start and turns logging
          // off before the using block disposes the service.
          service.Stop();
        }
      }
      catch (Exception e)
      {
        Console.Error.WriteLine(e);
        // Any failure during start or stop is printed, and its HResult becomes the process exit
        // code.
        Environment.ExitCode = e.HResult;
      }
    }
  }
}
