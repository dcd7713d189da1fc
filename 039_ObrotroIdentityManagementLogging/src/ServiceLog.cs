namespace Obrotro.IdentityManagement.Logging
{
    /// <summary>
    /// The service's log: each entry becomes one line (LogHelpers.CreateEntryContent with the
    /// service context), is scrubbed of secrets and goes to the rolling log file.
    /// </summary>
    public sealed class ServiceLog : Disposable, ILog
    {
        public ServiceLog(IServiceLogConfiguration serviceLogConfiguration, ObrotroServiceContext serviceContext = null)
        {
            // The first Scrubber built sets the scrubbing lists for the whole process.
            _scrubber = new Scrubber(serviceLogConfiguration);
            _serviceContext = serviceContext;
            _writer = new FileLogWriter(serviceLogConfiguration);
        }

        public void Write(LogEntry entry)
        {
            CheckDisposed();
            _writer.Write(Scrubber.ScrubSecrets(LogHelpers.CreateEntryContent(entry, _serviceContext)));
        }

        protected override void DisposeCore(bool disposing)
        {
            if (disposing)
            {
                _writer.Dispose();
            }
        }

        private readonly Scrubber _scrubber;
        private readonly ObrotroServiceContext _serviceContext;
        private readonly FileLogWriter _writer;
    }
}
