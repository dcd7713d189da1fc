using System;
using System.Collections.Generic;
using System.Linq;
using System.Management.Automation;
using System.Management.Automation.Runspaces;

namespace Obrotro.CloudServices.ConnectivityCheck
{
    /// <summary>
    /// Runs a PowerShell script file in-process.
    /// </summary>
    public static class PowerShellRunner
    {
        /// <summary>
        /// Passes each dictionary entry as a named script parameter and returns the script output, one object
        /// per line. A terminating error is thrown as is; errors the script only writes are thrown afterwards
        /// as one InvalidOperationException.
        /// </summary>
        public static string InvokePSScript(string scriptPath, Dictionary<string, string> parameters)
        {
            var sessionState = InitialSessionState.CreateDefault2();
            if (OperatingSystem.IsWindows())
            {
                // Execution policies exist on Windows only; elsewhere every script may run.
                sessionState.ExecutionPolicy = Microsoft.PowerShell.ExecutionPolicy.Bypass;
            }

            using (var powerShell = PowerShell.Create(sessionState))
            {
                powerShell.AddCommand(scriptPath);
                if (parameters != null)
                {
                    foreach (var parameter in parameters)
                    {
                        powerShell.AddParameter(parameter.Key, parameter.Value);
                    }
                }

                var output = powerShell.Invoke();
                if (powerShell.HadErrors && powerShell.Streams.Error.Count > 0)
                {
                    throw new InvalidOperationException(string.Join(Environment.NewLine, powerShell.Streams.Error.Select(e => e.ToString())));
                }

                return string.Join(Environment.NewLine, output.Where(o => o != null).Select(o => o.ToString()));
            }
        }
    }
}
