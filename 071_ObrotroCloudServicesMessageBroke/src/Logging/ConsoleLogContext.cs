/*
 * Pairs a console logger with the local GUID-based transaction tracker; each instance creates both
 * once.
 */
using System.Diagnostics.CodeAnalysis;
using Obrotro.CloudServices.AgentFoundation.Common.Logging;

namespace Obrotro.CloudServices.MessageBroker.Logging
{
    [ExcludeFromCodeCoverage]
    internal class ConsoleLogContext : ILogContext
    {
        public ILogger Log { get; private set; } = new ConsoleLogger();

        public ITransactionContext Transaction { get; private set; } = new Transaction();
    }
}
