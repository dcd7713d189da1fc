using System;

namespace Obrotro.CloudServices.SetupTools.Setup
{
    /// <summary>
    /// Writes setup errors to the console's error stream, where a quiet run's caller sees them.
    /// </summary>
    internal static class ConsoleTrace
    {
        public static void Error(string message)
        {
            Console.Error.WriteLine(message);
        }
    }
}
