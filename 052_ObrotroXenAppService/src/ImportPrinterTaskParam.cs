/*
 * TaskParams subclasses for importing print servers by name, or printers by name from one server,
 * each with a credential.
 */
using Obrotro.XenApp.Commands;

namespace Obrotro.XenApp.Service
{
    public class ImportPrintServerParams : TaskParams
    {
        public string[] ServerName { get; set; }
        public ObrotroCredential Credential { get; set; }
    }

    public class ImportPrinterParams : TaskParams
    {
        public string[] PrinterName { get; set; }
        public string ServerName { get; set; }
        public ObrotroCredential Credential { get; set; }
    }                
}
