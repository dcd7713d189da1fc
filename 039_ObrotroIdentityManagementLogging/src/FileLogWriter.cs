/*
 * Builds a Serilog file logger from the service log configuration and writes each content string
 * to it as an Information event. The logger is released only through an explicit Dispose call.
 */
using Serilog;
using Serilog.Core;
using Serilog.Events;

namespace Obrotro.IdentityManagement.Logging
{
    internal sealed class FileLogWriter : Disposable, ILogWriter
    {
        public FileLogWriter(IServiceLogConfiguration serviceLogConfiguration)
        {
            // With the "{Message}{NewLine}" template, each line holds only the given content, with
            // no timestamp or level. Files roll at LogFileSizeLimit, and LogFileCountLimit caps
            // how many are kept.
            Logger = new LoggerConfiguration()
                        .MinimumLevel.Debug()
                        .WriteTo.File(
                            path: serviceLogConfiguration.LogFileName,
                            levelSwitch: null,
                            buffered: false,
                            rollOnFileSizeLimit: true,
                            fileSizeLimitBytes: serviceLogConfiguration.LogFileSizeLimit,
                            outputTemplate: "{Message}{NewLine}",
                            restrictedToMinimumLevel: LogEventLevel.Verbose,
                            formatProvider: null,
                            shared: false,
                            retainedFileCountLimit: serviceLogConfiguration.LogFileCountLimit)
                            .CreateLogger();
        }

        public void Write(string content)
        {
            Logger.Write(LogEventLevel.Information, content);
        }

        protected override void DisposeCore(bool disposing)
        {
            // The finalizer passes false, so a logger that is never disposed explicitly is not
            // flushed or closed here.
            if (disposing)
            {
                Logger?.Dispose();
            }
        }

        private Logger Logger { get; }
    }
}
