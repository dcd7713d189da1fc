/*
 * Carries out two recovery actions: restarting the machine and rebuilding a named service host.
 * RestartCommand first asks RebootLimitCheck, which both checks and counts the day's restarts.
 * Only then does it build a shutdown.exe command line, which RunCommand starts hidden and waits
 * on, passing back the exit code or an error code. RecreateServiceHost maps a short or full
 * service name, case-insensitively, onto one of five canonical paths and forwards it to the
 * AgentSystemHost instance. It answers with a failed result when the name is unknown or host
 * creation throws. Each public call runs inside its own log transaction.
 */
using Obrotro.CloudServices.AgentFoundation.Common.Contracts;
using Obrotro.CloudServices.AgentFoundation.Common.Logging;
using Obrotro.CloudServices.AgentFoundation.Common.Models;
using Obrotro.CloudServices.WindowsInstaller.Tools;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading.Tasks;

namespace Obrotro.CloudServices.AgentSystem.Contracts
{
    /// <summary>
    /// This class implements the IRecoveryCmdProvider contract.
    /// </summary>
    internal sealed class RecoveryCmdProvider : IRecoveryCmdProvider
    {
        /// <summary>
        /// Canonical service paths. RecreateServiceHost accepts each one either as written here or
        /// as its last segment alone, in any letter case.
        /// </summary>
        private const string Secret = "AgentSystem/Secret";
        private const string PrivilegedCmd = "AgentSystem/PrivilegedCmd";
        private const string Bootstrap = "AgentSystem/Bootstrap";
        private const string Registry = "AgentSystem/Registry";
        private const string RecoveryCmd = "AgentSystem/RecoveryCmd";
        private readonly ILogContext _logContext;
        private readonly IProcessWrapperFactory _processWrapperFactory;
        private readonly IAgentSystemHost _agentSystemHost;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="logContext">ILogContext</param>
        /// <param name="processWrapperFactory">IProcessWrapperFactory</param>
        /// <param name="agentSystemHost">IAgentSystemHost</param>
        public RecoveryCmdProvider(ILogContext logContext, IProcessWrapperFactory processWrapperFactory = null, IAgentSystemHost agentSystemHost = null)
        {
            _logContext = logContext ?? throw new ArgumentNullException(nameof(logContext));
            // Without a factory the real process wrapper is used; a substitute can be passed so no
            // process is launched.
            _processWrapperFactory = processWrapperFactory ?? new ProcessWrapperFactory();
            // May stay null; it is passed through to AgentSystemHost.Instance on each recreate
            // request.
            _agentSystemHost = agentSystemHost;
        }

        /// <summary>
        /// Restart the computer
        /// </summary>
        /// <param name="message">Displayed in the dialog box, </param>
        /// <param name="secondsBeforeRestart">Seconds to wait before restart</param>
        /// <returns> a value indicating how the call succeeded or failed</returns>
        public int RestartCommand(string message, int secondsBeforeRestart)
        {
            using (_logContext.Transaction.Start())
            {
                try
                {
                    _logContext.Log.Information("In Agent system Recovery Cmd Provider RestartCommand called");
                    // A new check with the real registry helper is built per call. The check
                    // itself increments the day's counter, so every attempt that gets past it is
                    // counted even if shutdown.exe later fails.
                    var rebootLimitCheck = new RebootLimitCheck(_logContext, new RegistryHelperWrapper());
                    if (rebootLimitCheck.RebootLimitReached()) // daily reboot number limits
                    {
                        _logContext.Log.Information("In Agent system Recovery Cmd Provider reboot limit reached");
                        // -1 marks a refused restart; the catch below also returns -1 when an
                        // exception's HResult is 0.
                        return -1;
                    }
                    //For details about the below command refer the below link
                    //https://technet.microsoft.com/en-us/library/cc770828(v=ws.10).aspx
                    //Default reason is P:4:2 == Planned Other
                    var safeMessage = message?.Replace("\"", string.Empty);
                    // Double quotes are stripped so the message cannot end the quoted /c argument
                    // early; a null message formats as empty. Example: message Disk "full" with 30
                    // seconds gives /r /f /c "Disk full" /t 30 /d P:4:2, a forced restart after 30
                    // seconds.
                    return RunCommand("shutdown.exe", string.Format("/r /f /c \"{0}\" /t {1} /d P:4:2", safeMessage, secondsBeforeRestart));
                }
                catch (Exception ex)
                {
                    _logContext.Log.Error("RecoveryCmdProvider.RestartCommand Error: " + ex.Message);
                    // Returns the exception's HResult as the failure code, or -1 when that is 0,
                    // so a failure is not reported as 0.
                    return ex.HResult == 0 ? -1 : ex.HResult;
                }
            }
        }

        /// <summary>
        /// Recreate the Host for the given service path
        /// </summary>
        /// <param name="servicePath">Service Path</param>
        /// <returns> Recreate status for the given service path</returns>
        public async Task<RecreateServiceHostResult> RecreateServiceHost(string servicePath)
        {
            // Default failure answer, returned for unknown names and when host creation throws.
            var result = new RecreateServiceHostResult()
            {
                ServicePath = servicePath,
                Status = false
            };
            using (_logContext.Transaction.Start())
            {
                // servicePath must be non-null, since these comparisons run outside the try and
                // would throw to the caller. Example: "BOOTSTRAP" and "agentsystem/bootstrap" both
                // become "AgentSystem/Bootstrap".
                if (servicePath.ToLowerInvariant().Equals("secret") || servicePath.ToLowerInvariant().Equals(Secret.ToLowerInvariant()))
                {
                    servicePath = Secret;
                }
                else if (servicePath.ToLower().Equals("privilegedcmd") || servicePath.ToLowerInvariant().Equals(PrivilegedCmd.ToLowerInvariant()))
                {
                    servicePath = PrivilegedCmd;
                }
                else if (servicePath.ToLowerInvariant().Equals("bootstrap") || servicePath.ToLowerInvariant().Equals(Bootstrap.ToLowerInvariant()))
                {
                    servicePath = Bootstrap;
                }
                else if (servicePath.ToLowerInvariant().Equals("registry") || servicePath.ToLowerInvariant().Equals(Registry.ToLowerInvariant()))
                {
                    servicePath = Registry;
                }
                else if (servicePath.ToLowerInvariant().Equals("recoverycmd") || servicePath.ToLowerInvariant().Equals(RecoveryCmd.ToLowerInvariant()))
                {
                    servicePath = RecoveryCmd;
                }
                else
                {
                    // Any other name is rejected without contacting the host, with Status left
                    // false.
                    _logContext.Log.Error($"Invalid service path={servicePath}");
                    result.Message = $"Invalid service path";
                    return result;
                }
                _logContext.Log.Information($"Request received by AgentSystem for service path={servicePath}");
                try
                {
                    // On success the host's own result is returned as is. ConfigureAwait(false)
                    // lets the continuation run without the caller's synchronization context.
                    return await AgentSystemHost.Instance(_agentSystemHost).CreateServiceHostAsync(servicePath).ConfigureAwait(continueOnCapturedContext: false);
                }
                catch (Exception e)
                {
                    // Logged at Information level. The exception is swallowed, and the caller
                    // receives the default failed result.
                    _logContext.Log.Information($"ExceptionMessage={e.Message} Exception={e.StackTrace}");
                }
                return result;
            }
        }

        #region Private methods

        /// <summary>
        /// Run the command
        /// </summary>
        /// <param name="command">Command</param>
        /// <param name="argument">Argument</param>
        /// <returns> a value indicating how the call succeeded or failed</returns>
        private int RunCommand(string command, string argument)
        {
            // Logs the full command line, including the restart message.
            _logContext.Log.Information($"RecoveryCmdProvider.RunCommand('{command}', '{argument}')");
            // A null command returns 1 without starting a process.
            if (command == null)
                return 1;
            using (var process = _processWrapperFactory.Create())
            {
                try
                {
                    var startInfo = new ProcessStartInfo
                    {
                        WindowStyle = ProcessWindowStyle.Hidden,
                        FileName = command,
                        Arguments = argument,
                    };
                    process.StartInfo = startInfo;
                    process.Start();
                    // Blocks until the process ends so its exit code can be read below.
                    process.WaitForExit();
                }
                catch (Win32Exception e)
                {
                    _logContext.Log.Error("RecoveryCmdProvider.RunCommand failed: " + e.Message);
                    // A Win32Exception, such as when the executable cannot be started, reports its
                    // ErrorCode.
                    return e.ErrorCode;
                }
                catch (Exception e)
                {
                    _logContext.Log.Error("RecoveryCmdProvider.RunCommand failed: " + e.Message);
                    return e.HResult == 0 ? -1 : e.HResult;
                }
                // The finished process's exit code is returned unchanged as the command result.
                return process.ExitCode;
            }

        }

        #endregion
    }
}
