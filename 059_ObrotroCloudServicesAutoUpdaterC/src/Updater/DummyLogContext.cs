/*
 * Supplies an ILogContext whose Log discards every message, with a TransactionContext built around
 * this same instance in the constructor.
 */
using Obrotro.CloudServices.AgentFoundation.Common.Logging;

namespace Obrotro.CloudServices.AutoUpdater.Core.Updater
{
	public sealed class DummyLogContext : ILogContext
	{
		public DummyLogContext()
		{
			Log = new DummyLogger();
			Transaction = new TransactionContext(this);
		}
		
		public ILogger Log { get; }

		public ITransactionContext Transaction { get; }
}
}
