/*
 * TaskResults subclass that returns server configurations as an array.
 */
using Obrotro.XenApp.Commands;

namespace Obrotro.XenApp.Service
{
    public class GetServerConfigurationResults : TaskResults
    {
        public XAServerConfiguration[] Servers { get; set; }
    }
}
