/*
 * Holds fixed logger values: host name, IP address, registry settings and the log queue connection
 * string and name, all set once in the constructor and never changed. MessageSenderFactory reads
 * the queue pair, and StartAsync has nothing to load, so it completes at once.
 */
using Obrotro.CloudServices.AgentFoundation.Common.Registry;
using Obrotro.CloudServices.AgentLogger.Common.Settings;

using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace Obrotro.CloudServices.AutoUpdater.Core.Logger
{
    public class AutoUpdaterLoggerSettings : ILoggerSettings
    {
        private readonly string _logQueueConnectionString;
        private readonly string _logQueueName;

        public AutoUpdaterLoggerSettings(ISettings registrySettings, string fqdn, IPAddress ip, string logQueueConnectionString, string logQueueName)
        {
            RegistrySettings = registrySettings;
            Fqdn = fqdn;
            Ip = ip;
            _logQueueConnectionString = logQueueConnectionString;
            _logQueueName = logQueueName;
        }

        public string Fqdn { get; }

        public IPAddress Ip { get; }

        public ISettings RegistrySettings { get; }

        /// <summary>
        /// Returns the constructor value unchanged; a null or blank value makes
        /// MessageSenderFactory return no sender.
        /// </summary>
        public string LogQueueConnectionString()
        {
            return _logQueueConnectionString;
        }

        public string LogQueueName()
        {
            return _logQueueName;
        }
        
        public Task StartAsync(CancellationToken cancellation)
        {
            return Task.CompletedTask;
        }
    }
}
