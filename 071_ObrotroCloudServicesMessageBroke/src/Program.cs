/*
 * Chooses the host from the command line. Any argument runs the broker in the console with console
 * logging until a line is entered, then stops and disposes it. With no arguments the process runs
 * as a Windows service.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.ServiceProcess;
using Obrotro.CloudServices.MessageBroker.Logging;

namespace Obrotro.CloudServices.MessageBroker
{
    [ExcludeFromCodeCoverage]
    internal class Program
    {
        public static void Main(string[] args)
        {
            if (args.Length != 0)
            {
                using (var service = new MessageBroker(new ConsoleLogContext()))
                {
                    service.Start();
                    Console.WriteLine("Press any key to stop the service.");
                    Console.ReadLine();
                    service.Stop();
                }

                return;
            }

            var messageBrokerService = new MessageBrokerService();
            ServiceBase.Run(new ServiceBase[] { messageBrokerService });
        }
    }
}
