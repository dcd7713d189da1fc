/*
 * Disposable abstraction over a process. A caller assigns StartInfo and calls Start, then waits
 * for exit, with or without a timeout, or kills it, and reads ExitCode.
 */
using System;
using System.Diagnostics;
using Obrotro.CloudServices.AgentFoundation.Common.Logging;

namespace Obrotro.CloudServices.WindowsInstaller.Tools
{
    public interface IProcessWrapper : IDisposable
    {
        ProcessStartInfo StartInfo { set; }
        string ProcessName { get; }
        int Id { get; }
        bool Start();
        void WaitForExit();
        bool WaitForExit(TimeSpan timeout);
        void Kill();
        int ExitCode { get; }
    }
}
