using Obrotro.CloudServices.AgentFoundation.Common.Logging;

namespace Obrotro.CloudServices.SetupTools.Setup
{
    /// <summary>
    /// The setup's log: the connectivity check's logger, which the setup application and the command line write to, and a
    /// log context for the agent foundation's settings and task helpers.
    /// </summary>
    public interface ISetupLogger : Obrotro.CloudServices.ConnectivityCheck.ILogger, ILogContext
    {
    }
}
