/*
 * Holds a process id paired with a process name, with no logic or validation.
 */
using System.Diagnostics;
using Obrotro.CloudServices.AgentFoundation.Common.Logging;

namespace Obrotro.CloudServices.AgentWatchDog.AutoUpdate.Install.FileUsage
{
    class FileUsage
    {
        public uint ProcessId { get; set; }

        public string Process { get; set; }
    }
}
