/*
 * TaskParams subclass holding virtual IP ranges as strings, plus one XAVirtualIPRange template.
 */
using Obrotro.XenApp.Commands;

namespace Obrotro.XenApp.Service
{
    public class VirtualIPRangeTaskParams : TaskParams
    {
        public string[] VirtualIPRanges { get; set; }
        public XAVirtualIPRange Template { get; set; }
    }
}
