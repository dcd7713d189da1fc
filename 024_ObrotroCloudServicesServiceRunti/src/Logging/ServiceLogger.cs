/*
 * Writes service log lines that carry the calling service's context. Each Write overload settles a
 * SourceCode property, either from the caller's dictionary or from the method two stack frames up.
 * ComposeLogMessage then turns the context, event id, properties and message into one key=value
 * line and sends it to the shared Log4NetLogger. Context values are read on every call, so later
 * lines show any changes made to the context object.
 */
using System.Collections.Generic;
using System.Text;
using Obrotro.CloudServices.Logging;

namespace Obrotro.CloudServices.ServiceRuntime.Logging
{
    /// <summary>
    /// Service runtime based logging library which is used by service runtime services.
    /// </summary>
    public sealed class ServiceLogger : ILogger
    {
        private readonly ILog4NetLogger _logger;
        private readonly IServiceLoggerContext _context;

        public ServiceLogger(IServiceLoggerContext context) : this(context, Log4NetLogger.Instance)
        {
        }

        internal ServiceLogger(IServiceLoggerContext context, ILog4NetLogger logger)
        {
            _logger = logger;
            _context = context;
        }

        public void Write(string message, IDictionary<string, string> properties, LoggingLevel loggingLevel = LoggingLevel.Info, LoggingType loggingType = LoggingType.Diagnostic)
        {
            // As in LoggerLogger, a supplied SourceCode is kept. Otherwise the caller is added,
            // into the given dictionary or into a new one when it is null, so finalProperties is
            // never null.
            var finalProperties = properties != null && properties.ContainsKey("SourceCode") ?
                                 properties :
                                 properties.AddClassAndMethodProperty("SourceCode", StackTraceHelper.GetMethodFrameFromCaller());

            var logMessage = ComposeLogMessage(null, message, loggingType, finalProperties);
            _logger.Write(logMessage, loggingLevel);
        }

        public void Write(string message, LoggingLevel loggingLevel = LoggingLevel.Info, LoggingType loggingType = LoggingType.Diagnostic)
        {
            var method = StackTraceHelper.GetMethodFrameFromCaller();

            // ToPropertyBag tolerates a null method and gives SourceCode=. when the frame cannot
            // be read.
            var logMessage = ComposeLogMessage(null, message, loggingType, method.ToPropertyBag("SourceCode"));
            _logger.Write(logMessage, loggingLevel);
        }

        public void Write(string eventid, string message, LoggingLevel loggingLevel = LoggingLevel.Info, LoggingType loggingType = LoggingType.Diagnostic)
        {
            var method = StackTraceHelper.GetMethodFrameFromCaller();

            var logMessage = ComposeLogMessage(eventid, message, loggingType, method.ToPropertyBag("SourceCode"));
            _logger.Write(logMessage, loggingLevel);
        }

        public void WriteFormat(LoggingLevel loggingLevel, LoggingType loggingType, string format, params object[] args)
        {
            var method = StackTraceHelper.GetMethodFrameFromCaller();

            // The args are filled in first, so "=" inside them is escaped along with the rest of
            // the message.
            var logMessage = ComposeLogMessage(null, string.Format(format, args), loggingType, method.ToPropertyBag("SourceCode"));
            _logger.Write(logMessage, loggingLevel);
        }

        private string ComposeLogMessage(string eventid, string message, LoggingType type, IDictionary<string, string> properties)
        {
            var typeName = type.ToString();
            // Only the message is escaped, so a=b becomes a\=b. Context values, the event id and
            // properties are written as they are. A null message throws here.
            var safeMessage = message.Replace("=", @"\=");

            var sb = new StringBuilder();
            // The header is always written, even when values are empty, for example
            // LoggingType=Diagnostic DeploymentId=d RoleId=r ServiceName=n TransactionId=t
            // Version=v followed by the deployment event text. ServiceName carries RoleName.
            sb.Append($"LoggingType={typeName} " +
                $"DeploymentId={_context.DeploymentId} " +
                $"RoleId={_context.RoleId} " +
                $"ServiceName={_context.RoleName} " +
                $"TransactionId={_context.TransactionId} " +
                $"Version={_context.Version} " +
                $"{Configuration.ServiceConfiguration.GetServiceDeploymentEvent()}");

            if (!string.IsNullOrEmpty(_context.CustomerId))
            {
                sb.Append($" CustomerId={_context.CustomerId}");
            }
            if (!string.IsNullOrEmpty(eventid))
            {
                sb.Append($" EventId={eventid}");
            }
            if (properties != null)
            {
                sb.Append($" {properties.AsKeyValuePairs()}");
            }
            // The message is appended last, so it is always the final key on the line.
            sb.Append($" Message={safeMessage}");

            return sb.ToString();
        }
    }
}
