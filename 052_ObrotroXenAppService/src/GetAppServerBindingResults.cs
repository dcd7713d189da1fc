/*
 * TaskResults subclass that returns application server bindings as an array.
 */
using Obrotro.XenApp.Commands;

namespace Obrotro.XenApp.Service
{
    public class GetAppServerBindingResults : TaskResults
    {
        public XAApplicationServerBinding[] Bindings { get; set; }
    }
}
