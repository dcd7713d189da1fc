/*
 * Parameter types for session printers: setting one printer in a named policy with a credential,
 * or removing several.
 */
using Obrotro.XenApp.Commands;

namespace Obrotro.XenApp.Service
{
    public class SetSessionPrinterParams : TaskParams
    {
         public string PolicyName { get; set; }
         public XASessionPrinter Printer { get; set; }
         public ObrotroCredential Credential { get; set; }
    }

    public class RemoveSessionPrinterParams : TaskParams
    {
         public string PolicyName { get; set; }
         public XASessionPrinter[] Printers { get; set; }
    }
}
