/*
 * TaskResults subclass that returns virtual IP ranges as an array.
 */
using Obrotro.XenApp.Commands;

namespace Obrotro.XenApp.Service
{
    public class GetVirtualIPRangeResults : TaskResults
    {
        public XAVirtualIPRange[] VirtualIPRanges { get; set; }
    }
}
