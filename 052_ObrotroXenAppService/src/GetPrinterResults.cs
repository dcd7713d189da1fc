/*
 * TaskResults subclass that returns printers as an XAPrinter array.
 */
using Obrotro.XenApp.Commands;
using Obrotro.IMA.Interop;

namespace Obrotro.XenApp.Service
{
    public class GetPrinterResults : TaskResults
    {
        public XAPrinter[] Printers { get; set; }
    }
}
