/*
 * TaskParams subclass holding printer names or XAPrinter objects.
 */
using Obrotro.XenApp.Commands;

namespace Obrotro.XenApp.Service
{
    public class GetPrinterParams : TaskParams
    {
        public string[] PrinterName { get; set; }
        public XAPrinter[] InputObject { get; set; }
    }
}
