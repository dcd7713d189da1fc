/*
 * Parameter and result types for printer driver compatibility entries: filters for reading them,
 * and input objects with a template for setting them.
 */
using System;
using Obrotro.IMA.Interop;
using Obrotro.XenApp.Commands;

namespace Obrotro.XenApp.Service
{
    public class GetPrinterDriverCompatibilityParams : TaskParams
    {
        public string[] DriverName { get; set; }
        /// <summary>
        /// OSVersion and Is64Bit can be null, which leaves that filter unset.
        /// </summary>
        public Version OSVersion { get; set; }
        public bool? Is64Bit { get; set; }
        public XAPrinterDriverCompatibility[] InputObject { get; set; }
    }

    public class SetPrinterDriverCompatibilityParams : TaskParams
    {
        public XAPrinterDriverCompatibility[] InputObject { get; set; }
        /// <summary>
        /// Set parameters pair an array of entries with one template object.
        /// </summary>
        public XAPrinterDriverCompatibility TemplateObject { get; set; }
    }

    public class GetPrinterDriverCompatibilityResults : TaskResults
    {
        public XAPrinterDriverCompatibility[] Drivers { get; set; }
    }
}
