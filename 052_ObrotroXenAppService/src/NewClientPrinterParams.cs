/*
 * TaskParams subclass holding one XAClientPrinter.
 */
using Obrotro.XenApp.Commands;

namespace Obrotro.XenApp.Service
{
    public class NewClientPrinterParams : TaskParams
    {
         public XAClientPrinter Printer { get; set; }
    }
}
