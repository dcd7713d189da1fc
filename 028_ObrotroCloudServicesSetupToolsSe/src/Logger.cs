/*
 * Sends messages from several logging interfaces to the WiX bootstrapper engine's log, choosing a
 * WiX log level for each method. Each format overload builds its text with string.Format and
 * passes it to the matching message overload, which calls Engine.Log. Warning and Critical
 * messages go through the Debug overloads. The class also serves as its own log context.
 */
using System;
using Obrotro.CloudServices.AgentFoundation.Common.Logging;
using WixEngine = Microsoft.Tools.WindowsInstallerXml.Bootstrapper.Engine;

namespace Obrotro.CloudServices.SetupTools.Setup
{
    public sealed class Logger : ILogger, ISetupLogger, Obrotro.CloudServices.ConnectivityCheck.ILogger, ILogContext
    {
        private readonly WixEngine _engine;

        /// <summary>
        /// The log context hands back this same instance, so code that holds the context writes to
        /// the same engine log.
        /// </summary>
        public ILogger Log => this;

        /// <summary>
        /// No transaction context is supplied; readers of Transaction always get null.
        /// </summary>
        public ITransactionContext Transaction => null;

        public Logger(WixEngine engine)
        {
            // A null engine is rejected here, so every later Log call can rely on it.
            _engine = engine ?? throw new ArgumentNullException(nameof(engine));
        }

        public void Debug(string format, params object[] args)
        {
            // A null format throws ArgumentNullException before formatting; for example Debug("{0}
            // of {1}", 2, 5) logs "2 of 5".
            Debug(string.Format(format ?? throw new ArgumentNullException(nameof(format)), args));
        }

        public void Debug(string message)
        {
            _engine.Log(Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LogLevel.Debug, message);
        }

        public void Error(string format, params object[] args)
        {
            Error(string.Format(format ?? throw new ArgumentNullException(nameof(format)), args));
        }

        public void Error(string message)
        {
            _engine.Log(Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LogLevel.Error, message);
        }

        public void None(string format, params object[] args)
        {
            None(string.Format(format ?? throw new ArgumentNullException(nameof(format)), args));
        }

        public void None(string message)
        {
            _engine.Log(Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LogLevel.None, message);
        }

        public void Information(string format, params object[] args)
        {
            Information(string.Format(format ?? throw new ArgumentNullException(nameof(format)), args));
        }

        public void Information(string message)
        {
            // Information is written at the WiX Standard level.
            _engine.Log(Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LogLevel.Standard, message);
        }

        public void Verbose(string format, params object[] args)
        {
            Verbose(string.Format(format ?? throw new ArgumentNullException(nameof(format)), args));
        }

        public void Verbose(string message)
        {
            _engine.Log(Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LogLevel.Verbose, message);
        }

        public void Warning(string format, params object[] args)
        {
            // Warnings are logged at Debug level and keep the same null-format check.
            Debug(format, args);
        }

        public void Warning(string message)
        {
            Debug(message);
        }

        public void Critical(string format, params object[] args)
        {
            // Critical messages are also logged at Debug level.
            Debug(format, args);
        }

        public void Critical(string message)
        {
            Debug(message);
        }
    }
}
