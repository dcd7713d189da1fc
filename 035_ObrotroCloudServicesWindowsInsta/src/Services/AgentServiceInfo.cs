/*
 * Carries a service name, a process name and a Present flag for one service.
 */
using Obrotro.CloudServices.WindowsInstaller.Tools;

namespace Obrotro.CloudServices.WindowsInstaller.Services
{
    public class AgentServiceInfo
    {
        public string ServiceName { get; set; }
        public string ProcessName { get; set; }
        public bool Present { get; set; }
    }
}
