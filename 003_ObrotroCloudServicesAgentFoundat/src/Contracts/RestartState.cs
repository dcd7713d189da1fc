/*
 * Holds a command string and a DateTime, and is the type PrivilegedCmdClient.LoadRestartState
 * returns.
 */
using System;

namespace Obrotro.CloudServices.AgentFoundation.Common.Contracts
{
    public sealed class RestartState
    {
        public string Command { get; set; }
        public DateTime DateTime { get; set; }

        public RestartState()
        {
        }
    }
}
