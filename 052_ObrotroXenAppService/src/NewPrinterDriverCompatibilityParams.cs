/*
 * TaskParams subclass holding a single printer driver compatibility object.
 */
using Obrotro.IMA.Interop;
using Obrotro.XenApp.Commands;

namespace Obrotro.XenApp.Service
{
    public class NewPrinterDriverCompatibilityParams : TaskParams
    {
        public XAPrinterDriverCompatibility Driver { get; set; }
    }
}
