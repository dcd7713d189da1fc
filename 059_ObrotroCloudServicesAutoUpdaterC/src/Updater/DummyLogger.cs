/*
 * Implements ILogger with every overload of each level, from Verbose to Critical, left empty.
 * Calls succeed but nothing is written, and format strings are never combined with their
 * arguments.
 */
using Obrotro.CloudServices.AgentFoundation.Common.Logging;

namespace Obrotro.CloudServices.AutoUpdater.Core.Updater

{
	/// <summary>
	/// DummyLogContext uses this as its Log, so that context records nothing.
	/// </summary>
	public sealed class DummyLogger : ILogger
	{
		public void Verbose(string format, params object[] args)
		{
		}
		
		public void Verbose(string message)
		{
		}
		
		public void Information(string format, params object[] args)
		{	
		}
		
		public void Information(string message)
		{
		}
		
		public void Warning(string format, params object[] args)
		{
		}
		
		public void Warning(string message)
		{
		}
		
		public void Error(string format, params object[] args)
		{	
		}
		
		public void Error(string message)
		{		
		}
		
		public void Critical(string format, params object[] args)
		{	
		}
		
		public void Critical(string message)
		{	
		}
	}
}
