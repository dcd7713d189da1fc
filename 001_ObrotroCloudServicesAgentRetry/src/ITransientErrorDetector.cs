/*
 * Decides whether a failed operation's exception is worth retrying.
 */
using System;

namespace Obrotro.CloudServices.Agent.Retry
{
	public interface ITransientErrorDetector
	{
		bool IsTransient(Exception error);
	}
}
