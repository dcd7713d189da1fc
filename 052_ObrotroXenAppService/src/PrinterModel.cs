/*
 * Reads the farm's printers through EnumFarmPrinters2 and returns them as XAPrinter objects,
 * either filtered by name or matched against printer objects the caller supplies. Each method
 * makes one enumeration call, converts matches with ToXAPrinter and adds them to Items.
 * GetPrinterResults then bundles Items with Handler.Errors.
 */
using System.Collections.Generic;
using System.Linq;
using Obrotro.IMA;
using Obrotro.IMA.Interop;
using Obrotro.XenApp.Commands;

namespace Obrotro.XenApp.Service
{
    class PrinterModel : TraceModel<XAPrinter>
    {
        public PrinterModel(string msg)
            : base(msg) { }

        public GetPrinterResults GetPrinterResults
        {
            get { return new GetPrinterResults {Printers = Items, ErrorItems = Handler.Errors}; }
        }

        internal void GetPrintersByName(string [] printerName)
        {
            ImaFarmPrinter [] ary;
            if (Handler.CheckImaError(ImaInterop.Printer.EnumFarmPrinters2(out ary), LocalizedStrings.ErrorReadingPrintersForFarm, "EnumFarmPrinters2"))
                foreach (ImaFarmPrinter p in ary)
                    if (CommandsService.FilterStrings(printerName, p.PrinterName))
                        Add(ToXAPrinter(p));
        }

        internal void GetPrintersByObject(XAPrinter [] obrotroPrinter)
        {
            ImaFarmPrinter [] ary;
            if (Handler.CheckImaError(ImaInterop.Printer.EnumFarmPrinters2(out ary), LocalizedStrings.ErrorReadingPrintersForFarm, "EnumFarmPrinters2"))
            {
                // Select is lazy, so each lookup in the loop below converts the enumerated
                // printers again instead of reusing one converted list.
                IEnumerable<XAPrinter> xAPrinters = ary.Select(p => ToXAPrinter(p));
                foreach (XAPrinter prt in obrotroPrinter)
                {
                    // A printer matches only when PrinterName and ServerName are both equal under
                    // ordinal, case-sensitive comparison; the first match wins, and a miss records
                    // an error carrying the requested object.
                    XAPrinter printer = xAPrinters.Where(p => p.PrinterName == prt.PrinterName && p.ServerName == prt.ServerName).FirstOrDefault();
                    if (printer == null)
                        Handler.AddError(LocalizedStrings.CannotFindPrinter(prt.PrinterName), "EnumFarmPrinters2", ImaUtil.ImaResultEntryNotFound, prt);
                    else
                        Add(printer);
                }
            }
        }

        static XAPrinter ToXAPrinter(ImaFarmPrinter printer)
        {
            return new XAPrinter()
                       {
                           PrinterName = printer.PrinterName,
                           ServerName = printer.ServerName,
                           DriverName = printer.DriverName,
                           Location = printer.Location
                       };
        }
   }
}
