/*
 * TaskResults subclass that returns print servers as an array.
 */
using Obrotro.XenApp.Commands;

namespace Obrotro.XenApp.Service
{
    public class GetPrintServerResults : TaskResults
    {
        public XAPrintServer[] Servers { get; set; }
    }
}
