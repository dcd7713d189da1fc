using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Obrotro.CloudServices.ServiceRuntime.ApiClient;
using Obrotro.CloudServices.Logging;
using Obrotro.CloudServices.ServiceRuntime.Strings;

namespace Obrotro.CloudServices.ServiceRuntime.Logging
{
    /// <summary>
    /// Set of extension methods for <see cref="ILogger"/> to provide a simple interface in the code
    /// </summary>
    public static class LogExtensions
    {
        /// <summary>
        /// Writes a uniform trace logging containing: The class name, the method name and its arguments.
        /// </summary>
        public static void TraceMethod(
            this ILogger logger,
            string arguments = "",
            [CallerFilePath]string filePath = @"UnknownClass",
            [CallerMemberName]string methodName = "<unknown>",
            [CallerLineNumber]int lineNumber = 0)
        {
            // Caller file paths are split on backslashes only, so a path using forward slashes
            // keeps its directories in the class name.
            var className = ToClassName(filePath);
            var trace = $"{className}.{methodName}({arguments})";
            // SourceCode is set here, so the logger skips its stack walk and uses the compile-time
            // caller location instead.
            logger.Write(trace,
                new Dictionary<string, string> { { "EventId", "MethodTrace" }, { "SourceCode", string.Format("{0}.{1}@{2}", className, methodName, lineNumber) } },
                LoggingLevel.Info);
        }

        /// <summary>
        /// Writes a uniform exception logging that a method causes in containing: The class name, the method name.
        /// </summary>
        public static void TraceMethodException(
            this ILogger logger,
            Exception exception,
            [CallerFilePath]string filePath = @"UnknownClass",
            [CallerMemberName]string methodName = "<unknown>",
            [CallerLineNumber]int lineNumber = 0,
            bool onlyMessage = false)
        {
            // The full ToString adds the stack trace and inner exceptions; onlyMessage keeps the
            // line short.
            var log = onlyMessage ? exception.Message : exception.ToString();
            logger.Write(log,
                new Dictionary<string, string>
                {
                    { "EventId", exception.GetType().Name },
                    { "SourceCode", $"{ToClassName(filePath)}.{methodName}@{lineNumber}" }
                },
                LoggingLevel.Error);
        }

        /// <summary>
        /// Writes a uniform trace logging containing: The class name, the method name and its arguments.
        /// </summary>
        public static void TraceMethodWithArgument(
            this ILogger logger,
            object model,
            [CallerFilePath]string filePath = @"UnknownClass",
            [CallerMemberName]string methodName = "<unknown>",
            [CallerLineNumber]int lineNumber = 0)
        {
            // A null model is logged as the literal "null" instead of throwing.
            var arguments = "null";
            if (model != null)
            {
                var type = model.GetType();
                // Primitives and strings print their value directly; other objects go through
                // AsSafeString.
                var argument = type.IsPrimitive || type == typeof(string) ? model.ToString() : model.AsSafeString();
                arguments = $"{type.Name}({argument})";
            }
            var className = ToClassName(filePath);
            var trace = $"{className}.{methodName}({arguments})";
            logger.Write(trace,
                new Dictionary<string, string> { { "EventId", "MethodTrace" }, { "SourceCode", string.Format("{0}.{1}@{2}", className, methodName, lineNumber) } },
                LoggingLevel.Info);
        }

        /// <summary>
        /// Writes a uniform information logging containing: Its Type and the given message.
        /// </summary>
        public static void TraceInformationEx(
            this ILogger logger,
            string message = "",
            [CallerFilePath]string filePath = @"UnknownClass",
            [CallerMemberName]string methodName = "<unknown>",
            [CallerLineNumber]int lineNumber = 0)
        {
            // This uses the same EventId as TraceInfo, so the two are indistinguishable in the
            // logs.
            logger.Write(message,
                new Dictionary<string, string> { { "EventId", "InformationEx" }, { "SourceCode", $"{ToClassName(filePath)}.{methodName}@{lineNumber}" } },
                LoggingLevel.Info);
        }

        /// <summary>
        /// Writes a uniform information logging containing: Its Type and the given message.
        /// </summary>
        public static void TraceInfo(
            this ILogger logger,
            string message = "",
            [CallerFilePath]string filePath = @"UnknownClass",
            [CallerMemberName]string methodName = "<unknown>",
            [CallerLineNumber]int lineNumber = 0)
        {
            logger.Write(message,
                new Dictionary<string, string> { { "EventId", "InformationEx" }, { "SourceCode", $"{ToClassName(filePath)}.{methodName}@{lineNumber}" } },
                LoggingLevel.Info);
        }

        /// <summary>
        /// Writes a uniform warning logging containing: Its Type and the given message.
        /// </summary>
        public static void TraceWarning(
        this ILogger logger,
            string message,
            [CallerFilePath]string filePath = @"UnknownClass",
            [CallerMemberName]string methodName = "<unknown>",
            [CallerLineNumber]int lineNumber = 0)
        {
            logger.Write(message,
                new Dictionary<string, string> { { "EventId", "TraceWarning" }, { "SourceCode", $"{ToClassName(filePath)}.{methodName}@{lineNumber}" } },
                LoggingLevel.Warn);
        }

        /// <summary>
        /// Writes a uniform error logging containing: the given message.
        /// </summary>
        public static void TraceError(
            this ILogger logger,
            string message = "",
            [CallerFilePath]string filePath = @"UnknownClass",
            [CallerMemberName]string methodName = "<unknown>",
            [CallerLineNumber]int lineNumber = 0)
        {
            logger.Write(message,
                new Dictionary<string, string> { { "EventId", "Error" }, { "SourceCode", $"{ToClassName(filePath)}.{methodName}@{lineNumber}" } },
                LoggingLevel.Error);
        }

        /// <summary>
        /// Writes a uniform custom logging containing: The class name, the method name, the given level and message.
        /// </summary>
        public static void Trace(
            this ILogger logger,
            string message,
            LoggingLevel loggingLevel = LoggingLevel.Info,
            LoggingType type = LoggingType.Diagnostic,
            [CallerFilePath]string filePath = "",
            [CallerMemberName]string methodName = "",
            [CallerLineNumber]int lineNumber = 0)
        {
            // No EventId is added here; only ServiceLogger's eventid overload adds one.
            logger.Write(message,
                new Dictionary<string, string> { { "SourceCode", $"{ToClassName(filePath)}.{methodName}@{lineNumber}" } },
                loggingLevel, type);
        }

        /// <summary>
        /// Writes a uniform custom logging containing: The class name, the method name, the given event id, the given level and message.
        /// </summary>
        public static void TraceEvent(
            this ILogger logger,
            string eventId,
            string message,
            LoggingLevel loggingLevel = LoggingLevel.Info,
            LoggingType type = LoggingType.Diagnostic,
            [CallerFilePath]string filePath = "",
            [CallerMemberName]string methodName = "",
            [CallerLineNumber]int lineNumber = 0)
        {
            logger.Write(message, new Dictionary<string, string> { { "EventId", eventId }, { "SourceCode", $"{ToClassName(filePath)}.{methodName}@{lineNumber}" } },
                loggingLevel, type);
        }

        /// <summary>
        /// Writes a uniform error logging containing: Its Type and the given message.
        /// </summary>
        public static void TraceErrorEx(
            this ILogger logger,
            string message = "",
            [CallerFilePath]string filePath = @"UnknownClass",
            [CallerMemberName]string methodName = "<unknown>",
            [CallerLineNumber]int lineNumber = 0)
        {
            logger.Write(message,
                new Dictionary<string, string> { { "EventId", "ErrorEx" }, { "SourceCode", $"{ToClassName(filePath)}.{methodName}@{lineNumber}" } },
                LoggingLevel.Error);
        }

        /// <summary>
        /// Writes a uniform error logging containing: Its Type and the given message.
        /// </summary>
        public static void TraceException(
            this ILogger logger,
            Exception exception,
            [CallerFilePath]string filePath = @"UnknownClass",
            [CallerMemberName]string methodName = "<unknown>",
            [CallerLineNumber]int lineNumber = 0)
        {
            // Only the type name and message are logged, without a stack trace;
            // TraceMethodException gives the full text.
            var exceptionType = exception.GetType().Name;
            logger.Write($"Exception(Type: '{exceptionType}', Message: '{exception.Message}')",
                new Dictionary<string, string> { { "EventId", exceptionType }, { "SourceCode", $"{ToClassName(filePath)}.{methodName}@{lineNumber}" } },
                LoggingLevel.Error);
        }

        /// <summary>
        /// add callstack to original exception
        /// </summary>
        public static void TraceExceptionEx(
            this ILogger logger,
            Exception exception,
            [CallerFilePath]string filePath = @"UnknownClass",
            [CallerMemberName]string methodName = "<unknown>",
            [CallerLineNumber]int lineNumber = 0)
        {
            var message = exception.Message;
            // Appends the response body to the message. The call blocks on the read, and it throws
            // if Response or Content is null.
            if (exception is HttpResponseException httpException)
            {
                message = $"{message} -> {httpException.Response.Content.ReadAsStringAsync().Result}";
            }
            string exceptionType = exception.GetType().Name;
            logger.Write($"Exception(Type: '{exceptionType}', Message: '{message}')",
                new Dictionary<string, string> { { "EventId", exceptionType }, { "SourceCode", $"{ToClassName(filePath)}.{methodName}@{lineNumber}" } },
                LoggingLevel.Error);
        }

        /// <summary>
        /// trace default http response exception in Web API or Cloud service Management API.
        /// </summary>
        public static void TraceHttpResponseException(
            this ILogger logger,
            HttpResponseException exception,
            [CallerFilePath]string filePath = @"UnknownClass",
            [CallerMemberName]string methodName = "<unknown>",
            [CallerLineNumber]int lineNumber = 0)
        {
            // A missing response or null exception is reported as status 500.
            int statusCode = (int?)exception?.Response?.StatusCode ?? 500;
            string reason = string.Empty;
            string content = string.Empty;

            if (exception?.Response?.Content != null)
            {
                // ConfigureAwait(false) lets the blocking wait below avoid a deadlock on a
                // captured synchronization context.
                var httpContent = exception.Response.Content.ReadAsStringAsync().ConfigureAwait(false);
                reason = exception.Response.ReasonPhrase;
                // Braces are doubled because this text may later pass through string.Format; for
                // example "{a}" becomes "{{a}}".
                content = httpContent.GetAwaiter().GetResult().Replace("{", "{{").Replace("}", "}}");
            }

            logger.Write($"HttpResponseException(StatusCode: {statusCode}, Reason: {reason}, Content: {content})",
                new Dictionary<string, string> { { "EventId", "HttpResponseException" }, { "SourceCode", $"{ToClassName(filePath)}.{methodName}@{lineNumber}" } },
                LoggingLevel.Error);
        }

        /// <summary>
        /// Turns a caller path like "C:\src\Foo.cs" into "Foo". Every ".cs" in the name is removed,
        /// not only the extension.
        /// </summary>
        private static string ToClassName(string classFilePath)
        {
            return classFilePath.Split('\\').Last().Replace(".cs", string.Empty);
        }

    }
}
