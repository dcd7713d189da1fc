/*
 * TaskResults subclass that returns icons as an XAIcon array.
 */
using Obrotro.IMA.Interop;
using Obrotro.XenApp.Commands;

namespace Obrotro.XenApp.Service
{
    public class GetIconStreamResults: TaskResults
    {
        public XAIcon[] Icons { get; set; }
    }
}
