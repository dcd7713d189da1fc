/*
 * TaskResults subclass that returns server counters as an array.
 */
using Obrotro.XenApp.Commands;
using Obrotro.Common.Commands;

namespace Obrotro.XenApp.Service
{
    public class GetServerCounterResults : TaskResults
    {
        public XAServerCounter[] Counters { get; set; }
    }
}
