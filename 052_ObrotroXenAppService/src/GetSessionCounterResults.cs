/*
 * TaskResults subclass that returns session counters as an array.
 */
using Obrotro.XenApp.Commands;
using Obrotro.Common.Commands;

namespace Obrotro.XenApp.Service
{
    public class GetSessionCounterResults : TaskResults
    {
        public XASessionCounter[] Counters { get; set; }
    }
}
