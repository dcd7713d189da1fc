// Stand-in for Windows services (System.ServiceProcess.ServiceBase, ServiceController, ServiceControllerStatus,
// TimeoutException). The service table is "services/services.json" in the stand-in state folder
// (OBROTRO_WINDOWS_STATE_DIR), a JSON array of { "ServiceName", "DisplayName", "Command", "Arguments", "CanStop" };
// the Windows Modules Installer (TrustedInstaller) and Windows Installer (msiserver) services, which every Windows
// machine has, are known without being listed, stopped.
// ServiceBase.Run starts the services through OnStart, records the process id in "services/<name>.pid", and stops
// them through OnStop on Ctrl+C or SIGTERM. ServiceController starts a service by running its command and stops
// it by sending SIGTERM to the recorded process.
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.Json;
using System.Threading;
using Obrotro.Stubs.Windows;

namespace System.ServiceProcess
{
    public enum ServiceControllerStatus
    {
        Stopped = 1,
        StartPending = 2,
        StopPending = 3,
        Running = 4,
        ContinuePending = 5,
        PausePending = 6,
        Paused = 7
    }

    public class TimeoutException : SystemException
    {
        public TimeoutException(string message) : base(message)
        {
        }
    }

    public class ServiceBase : Component
    {
        private static readonly object RunLock = new object();

        private EventLog _eventLog;
        private int _stopped;

        public string ServiceName { get; set; } = string.Empty;

        public int ExitCode { get; set; }

        public virtual EventLog EventLog
        {
            get
            {
                if (_eventLog == null)
                    _eventLog = new EventLog("Application");
                _eventLog.Source = ServiceName;
                return _eventLog;
            }
        }

        protected virtual void OnStart(string[] args)
        {
        }

        protected virtual void OnStop()
        {
        }

        /// <summary>
        /// There is no service control manager timing the stop here, so there is nothing to extend.
        /// </summary>
        public void RequestAdditionalTime(int milliseconds)
        {
        }

        /// <summary>
        /// Runs OnStop once; an exception from OnStop reaches the caller, as with the Windows service base.
        /// </summary>
        public void Stop()
        {
            if (Interlocked.Exchange(ref _stopped, 1) == 1)
                return;
            OnStop();
        }

        public static void Run(ServiceBase service)
        {
            Run(new[] { service });
        }

        public static void Run(ServiceBase[] services)
        {
            lock (RunLock)
            {
                var folder = StubState.Folder("services");
                var running = new List<ServiceBase>();
                foreach (var service in services)
                {
                    try
                    {
                        service._stopped = 0;
                        // OnStart always gets an empty array here; on Windows it receives the
                        // arguments given with the start request.
                        service.OnStart(Array.Empty<string>());
                        File.WriteAllText(Path.Combine(folder, StubState.SafeFileName(service.ServiceName) + ".pid"), Environment.ProcessId.ToString());
                        running.Add(service);
                    }
                    catch (Exception ex)
                    {
                        service._stopped = 1;
                        service.EventLog.WriteEntry("Service cannot be started. " + ex, EventLogEntryType.Error);
                    }
                }

                using (var stopRequested = new ManualResetEventSlim(false))
                {
                    Action<PosixSignalContext> onSignal = context =>
                    {
                        context.Cancel = true;
                        stopRequested.Set();
                    };

                    using (PosixSignalRegistration.Create(PosixSignal.SIGTERM, onSignal))
                    using (PosixSignalRegistration.Create(PosixSignal.SIGINT, onSignal))
                    {
                        // Wait for a stop signal, or until every service has stopped itself.
                        while (running.Any(s => s._stopped == 0) && !stopRequested.Wait(250))
                        {
                        }
                    }
                }

                foreach (var service in running)
                {
                    try
                    {
                        service.Stop();
                    }
                    catch (Exception ex)
                    {
                        service.EventLog.WriteEntry("Failed to stop service. " + ex, EventLogEntryType.Error);
                    }
                    finally
                    {
                        File.Delete(Path.Combine(folder, StubState.SafeFileName(service.ServiceName) + ".pid"));
                    }
                }

                // The first nonzero ExitCode becomes the process exit code here, whereas on
                // Windows each service's ExitCode is reported to the service control manager as
                // that service's exit code.
                var failed = services.FirstOrDefault(s => s.ExitCode != 0);
                if (failed != null)
                    Environment.ExitCode = failed.ExitCode;
            }
        }
    }

    public class ServiceController : Component
    {
        private sealed class Entry
        {
            public string ServiceName { get; set; }
            public string DisplayName { get; set; }
            public string Command { get; set; }
            public string Arguments { get; set; }
            public bool CanStop { get; set; } = true;
        }

        private static readonly Entry[] WindowsServices =
        {
            new Entry { ServiceName = "TrustedInstaller", DisplayName = "Windows Modules Installer" },
            new Entry { ServiceName = "msiserver", DisplayName = "Windows Installer" }
        };

        private readonly string _name;
        private Process _started;
        private bool _stopRequested;

        public ServiceController(string name)
        {
            _name = name;
        }

        public string ServiceName => FindEntry()?.ServiceName ?? _name;

        public bool CanStop => Status == ServiceControllerStatus.Running && (FindEntry()?.CanStop ?? true);

        public ServiceControllerStatus Status
        {
            get
            {
                var pid = ReadPid();
                if (pid != 0 && IsAlive(pid))
                    return _stopRequested ? ServiceControllerStatus.StopPending : ServiceControllerStatus.Running;
                if (_started != null && !_started.HasExited)
                    return _stopRequested ? ServiceControllerStatus.StopPending : ServiceControllerStatus.StartPending;
                if (pid == 0 && FindEntry() == null)
                    throw NotFound();
                return ServiceControllerStatus.Stopped;
            }
        }

        public static ServiceController[] GetServices()
        {
            // Lists only the services table plus the two built-in entries, not every service the
            // machine has, as GetServices does on Windows.
            return ReadTable().Select(e => new ServiceController(e.ServiceName)).ToArray();
        }

        public void Start()
        {
            var entry = FindEntry() ?? throw NotFound();
            if (Status != ServiceControllerStatus.Stopped)
                throw new InvalidOperationException("Cannot start service " + entry.ServiceName + ": an instance of the service is already running.");

            _stopRequested = false;
            _started = Process.Start(new ProcessStartInfo(entry.Command, entry.Arguments ?? string.Empty) { UseShellExecute = false });
        }

        public void Stop()
        {
            var status = Status;
            if (status == ServiceControllerStatus.Stopped)
                throw new InvalidOperationException("Cannot stop " + ServiceName + " service: the service has not been started.");

            var pid = ReadPid();
            if (pid == 0 && _started != null)
                pid = _started.Id;
            _stopRequested = true;
            if (pid != 0 && kill(pid, 15) != 0)
                throw new InvalidOperationException("Cannot stop " + ServiceName + " service: signal failed (" + Marshal.GetLastPInvokeError() + ").");
        }

        public void WaitForStatus(ServiceControllerStatus desiredStatus, TimeSpan timeout)
        {
            var watch = Stopwatch.StartNew();
            while (Status != desiredStatus)
            {
                if (watch.Elapsed >= timeout)
                    throw new TimeoutException("Time out has expired and the operation has not been completed.");
                Thread.Sleep(250);
            }

            if (desiredStatus == ServiceControllerStatus.Stopped)
                _stopRequested = false;
        }

        private InvalidOperationException NotFound() =>
            new InvalidOperationException("Service " + _name + " was not found on computer '.'.");

        private Entry FindEntry() => ReadTable().FirstOrDefault(e =>
            string.Equals(e.ServiceName, _name, StringComparison.OrdinalIgnoreCase) ||
            string.Equals(e.DisplayName, _name, StringComparison.OrdinalIgnoreCase));

        private int ReadPid()
        {
            var path = Path.Combine(StubState.Folder("services"), StubState.SafeFileName(FindEntry()?.ServiceName ?? _name) + ".pid");
            try
            {
                return File.Exists(path) && int.TryParse(File.ReadAllText(path).Trim(), out var pid) ? pid : 0;
            }
            catch (IOException)
            {
                return 0;
            }
        }

        private static bool IsAlive(int pid)
        {
            try
            {
                using (var process = Process.GetProcessById(pid))
                    return !process.HasExited;
            }
            catch (ArgumentException)
            {
                return false;
            }
        }

        private static List<Entry> ReadTable()
        {
            var path = Path.Combine(StubState.Folder("services"), "services.json");
            var table = File.Exists(path) ? JsonSerializer.Deserialize<List<Entry>>(File.ReadAllText(path)) ?? new List<Entry>() : new List<Entry>();
            table.AddRange(WindowsServices.Where(w => !table.Any(e => string.Equals(e.ServiceName, w.ServiceName, StringComparison.OrdinalIgnoreCase))));
            return table;
        }

        [DllImport("libc", SetLastError = true)]
        private static extern int kill(int pid, int sig);
    }
}
