/*
 * TaskResults subclass that returns an array of XAHmrTest objects.
 */
using Obrotro.XenApp.Commands;

namespace Obrotro.XenApp.Service
{
    public class GetHmrTestResults : TaskResults
    {
        public XAHmrTest[] Tests { get; set; }
    }
}
