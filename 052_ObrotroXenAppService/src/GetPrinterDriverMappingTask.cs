/*
 * Parameter and result types for printer driver mappings. Get takes client driver names or
 * objects, and Set takes objects plus a template.
 */
using Obrotro.IMA.Interop;
using Obrotro.XenApp.Commands;

namespace Obrotro.XenApp.Service
{
    public class GetPrinterDriverMappingParams : TaskParams
    {
        public string[] ClientDriverName { get; set; }
        public XAPrinterDriverMapping[] InputObject { get; set; }
    }

    public class SetPrinterDriverMappingParams : TaskParams
    {
        public XAPrinterDriverMapping[] InputObject { get; set; }
        /// <summary>
        /// A single object, unlike the InputObject array beside it.
        /// </summary>
        public XAPrinterDriverMapping TemplateObject { get; set; }
    }

    public class GetPrinterDriverMappingResults : TaskResults
    {
        public XAPrinterDriverMapping[] Drivers { get; set; }
    }

}
