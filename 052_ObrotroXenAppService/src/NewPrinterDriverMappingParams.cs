/*
 * TaskParams subclass holding a single printer driver mapping object.
 */
using Obrotro.XenApp.Commands;
using System.Security;

namespace Obrotro.XenApp.Service
{
    public class NewPrinterDriverMappingParams : TaskParams
    {
         public XAPrinterDriverMapping Driver { get; set; }
    }
}
