/*
 * Writes each log call to standard output as one line, prefixed with the level in capitals:
 * CRITICAL, ERROR, INFO, VERBOSE or WARNING. Each level has a formatting overload and a
 * plain-message overload.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Obrotro.CloudServices.AgentFoundation.Common.Logging;

namespace Obrotro.CloudServices.MessageBroker.Logging
{
    [ExcludeFromCodeCoverage]
    internal class ConsoleLogger : ILogger
    {
        public void Critical(string format, params object[] args)
        {
            // string.Format throws FormatException when the format refers to more arguments than
            // were given, e.g. "{1}" with one argument. The plain-message overloads do no
            // formatting, so braces pass through as written.
            Console.WriteLine("CRITICAL: " + string.Format(format, args));
        }

        public void Critical(string message)
        {
            Console.WriteLine("CRITICAL: " + message);
        }

        public void Error(string format, params object[] args)
        {
            Console.WriteLine("ERROR: " + string.Format(format, args));
        }

        public void Error(string message)
        {
            Console.WriteLine("ERROR: " + message);
        }

        public void Information(string format, params object[] args)
        {
            Console.WriteLine("INFO: " + string.Format(format, args));
        }

        public void Information(string message)
        {
            Console.WriteLine("INFO: " + message);
        }

        public void Verbose(string format, params object[] args)
        {
            Console.WriteLine("VERBOSE: " + string.Format(format, args));
        }

        public void Verbose(string message)
        {
            Console.WriteLine("VERBOSE: " + message);
        }

        public void Warning(string format, params object[] args)
        {
            Console.WriteLine("WARNING: " + string.Format(format, args));
        }

        public void Warning(string message)
        {
            Console.WriteLine("WARNING: " + message);
        }
    }
}
