/*
 * TaskParams subclass holding server names, a configuration template and a flag for common data
 * only.
 */
using Obrotro.XenApp.Commands;

namespace Obrotro.XenApp.Service
{
    public class ServerConfigurationTaskParams : TaskParams
    {
        public string[] Servers { get; set; }
        public XAServerConfiguration ServerTemplate { get; set; }
        public bool CommonDataOnly { get; set; }
    }
}
