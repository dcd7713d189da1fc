using Obrotro.XenApp.Commands;
namespace Obrotro.XenApp.Service
{
    public class GetSessionPrinterParams : TaskParams
    {
        public string[] PolicyName { get; set; }
        public string[] PrinterName { get; set; }
        /// <summary>
        /// A single server name, while the policy and printer names are arrays.
        /// </summary>
        public string ServerName { get; set; }
        public XASessionPrinter[] InputObject { get; set; }
        /// <summary>
        /// From 050's copy: the session on ServerName whose printers are listed by name.
        /// </summary>
        public int SessionId { get; set; }
    }

    public class GetSessionPrinterResults : TaskResults
    {
        public XASessionPrinter[] Printers { get; set; }
    }
}
