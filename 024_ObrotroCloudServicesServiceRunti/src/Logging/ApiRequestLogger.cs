/*
 * Turns each log call into one line of space-separated key=value pairs and hands it, with its
 * level, to the underlying logger. Every Write overload stores the calling method's frame under
 * the key SourceCode, unless the caller already supplied that key. It then calls
 * ComposeLogMessage, which reads the current context field by field and appends the deployment
 * event, optional caller and token details, the event id, the custom properties and, last, the
 * escaped message. The context can be replaced through the Context property, and each line uses
 * whatever context is set when it is composed.
 */
using System.Collections.Generic;
using Obrotro.CloudServices.Logging;
using Obrotro.CloudServices.Security;
namespace Obrotro.CloudServices.ServiceRuntime.Logging
{
    public sealed class ApiRequestLogger : ILogger
    {
        private readonly ILog4NetLogger _logger;
        private ApiRequestLoggerContext _context;

        public ApiRequestLogger(ApiRequestLoggerContext context)
            :this(context, Log4NetLogger.Instance)
        {
        }

        /// <summary>
        /// Both arguments are stored without checks; a null context fails only later, with a
        /// NullReferenceException, when the first line is composed.
        /// </summary>
        internal ApiRequestLogger(ApiRequestLoggerContext context, ILog4NetLogger logger)
        {
            _logger = logger;
            _context = context;
        }

        public ApiRequestLoggerContext Context { get{return _context;} set {_context = value; } }

        public void Write(string message, IDictionary<string, string> properties, LoggingLevel loggingLevel = LoggingLevel.Info, LoggingType loggingType = LoggingType.Diagnostic)
        {
            // An existing SourceCode entry is kept and no stack frame is looked up; otherwise the
            // caller's frame is added under that key. A null properties argument throws
            // NullReferenceException at ContainsKey.
            var fullMessage = ComposeLogMessage(null, message, loggingType, properties.ContainsKey("SourceCode") ?
                    properties :
                    properties.AddClassAndMethodProperty("SourceCode", StackTraceHelper.GetMethodFrameFromCaller()));

            _logger.Write(fullMessage, loggingLevel);
        }

        public void Write(string message, LoggingLevel loggingLevel = LoggingLevel.Info, LoggingType loggingType = LoggingType.Diagnostic)
        {
            // The frame is taken in the public method itself, at the same call depth as in the
            // other overloads, and becomes the only custom property.
            var method = StackTraceHelper.GetMethodFrameFromCaller();
            var fullMessage = ComposeLogMessage(null,message, loggingType, method.ToPropertyBag("SourceCode"));

            _logger.Write(fullMessage, loggingLevel);
        }

        public void Write(string eventid, string message, LoggingLevel loggingLevel = LoggingLevel.Info, LoggingType loggingType = LoggingType.Diagnostic)
        {
            var method = StackTraceHelper.GetMethodFrameFromCaller();
            // Only this overload passes an event id, which adds an EventId pair before the custom
            // properties; a null or empty id leaves that pair out.
            var fullMessage = ComposeLogMessage(eventid, message, loggingType, method.ToPropertyBag("SourceCode"));

            _logger.Write(fullMessage, loggingLevel);
        }

        public void WriteFormat(LoggingLevel loggingLevel, LoggingType loggingType, string format, params object[] args)
        {
            var method = StackTraceHelper.GetMethodFrameFromCaller();
            // The args are filled in first, so '=' inside them is escaped along with the
            // rest of the message.
            var fullMessage = ComposeLogMessage(null, string.Format(format, args), loggingType, method.ToPropertyBag("SourceCode"));

            _logger.Write(fullMessage, loggingLevel);
        }

        private string ComposeLogMessage(string eventid,string message, LoggingType type, IDictionary<string, string> properties)
        {
            var sType = type.ToString();
            //Replace '=' with an escaped '\=' to ensure that the message column can be correctly parsed in Azure Analytics Query language as a key=value pair.
            var sMessage = message.Replace("=", "\\=");

            // Fetched again on every call and inserted as it is, with no key of its own, at the
            // end of the service context part.
            var serviceDeploymentEvent = Configuration.ServiceConfiguration.GetServiceDeploymentEvent();
            var sServiceContext = $"LoggingType={sType} DeploymentId={_context.DeploymentId} RoleId={_context.RoleId} ServiceName={_context.RoleName} Version={_context.Version} {serviceDeploymentEvent}";

            // With TransactionId t1 and AcceptLanguage en-US this becomes "TransactionId=t1
            // AcceptLanguage=en-US"; with no language it is just "TransactionId=t1".
            string traceId = $"TransactionId={_context.TransactionId}";
            if (!string.IsNullOrEmpty(_context.AcceptLanguage))
            {
                traceId = string.Join(" ", traceId, $"AcceptLanguage={_context.AcceptLanguage}");
            }
          
            var sRequestTelemetry = $"CustomerId={_context.CustomerId} {traceId} RequestMethod={_context.RequestMethod} AbsoluteUri={_context.AbsoluteUri} RefererHeader={_context.RefererHeader} UserAgent={_context.UserAgent}";

            string sEvent = string.Empty;
            if (!string.IsNullOrEmpty(eventid))
            {
                sEvent = $"EventId={eventid}";
            }
            var sMessageKeyValue = $"Message={sMessage}";

            // Include caller service information, if available.
            string sCallerServiceInfo = string.Empty;
            // Each optional pair is appended only when its value is non-empty. Because the
            // accumulator starts empty, the first Join adds a leading space: CallerServiceName a
            // and TokenUserId u give " CallerServiceName=a UserId=u".
            if (!string.IsNullOrEmpty(_context.CallerServiceName))
            {
                sCallerServiceInfo = string.Join(" ", sCallerServiceInfo, $"CallerServiceName={_context.CallerServiceName}");
            }

            if (!string.IsNullOrEmpty(_context.CallerServiceInstanceId))
            {
                sCallerServiceInfo = string.Join(" ", sCallerServiceInfo, $"CallerServiceInstanceId={_context.CallerServiceInstanceId}");
            }

            if (!string.IsNullOrEmpty(_context.CallerIp))
            {
                sCallerServiceInfo = string.Join(" ", sCallerServiceInfo, $"CallerIp={_context.CallerIp}");
            }

            if (!string.IsNullOrEmpty(_context.TokenUserId))
            {
                sCallerServiceInfo = string.Join(" ", sCallerServiceInfo, $"UserId={_context.TokenUserId}");
            }

            if (!string.IsNullOrEmpty(_context.TokenUserPrincipal))
            {
                sCallerServiceInfo = string.Join(" ", sCallerServiceInfo, $"UserPrincipal={_context.TokenUserPrincipal}");
            }

            if (!string.IsNullOrEmpty(_context.ServiceProfile))
            {
                sCallerServiceInfo = string.Join(" ", sCallerServiceInfo, $"ServiceProfile={_context.ServiceProfile}");
            }

            var sCustomProperties = properties.AsKeyValuePairs();
            // The message is always the last pair, so everything after Message= belongs to it.
            // Empty parts, such as a missing event id, still get a separator, which leaves double
            // spaces in the line.
            return string.Join(" ", sServiceContext, sRequestTelemetry, sCallerServiceInfo, sEvent, sCustomProperties, sMessageKeyValue);
        }
    }
}
