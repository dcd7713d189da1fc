/*
 * Request and result types for listing client printers. ClientPrinterModel fills
 * GetClientPrinterResults from its collected items and its handler's errors.
 */
using Obrotro.XenApp.Commands;
using Obrotro.IMA.Interop;

namespace Obrotro.XenApp.Service
{
    public class GetClientPrinterParams : TaskParams
    {
        public string[] ClientName { get; set; }
        public XAClientPrinter[] InputObject { get; set; }
    }

    public class GetClientPrinterResults : TaskResults
    {
         public XAClientPrinter[] Printers { get; set; }
    }
}
