/*
 * Reads and edits the farm's client-to-server printer driver mappings through the IMA printer
 * interop. Each lookup or edit first fetches the full mapping list with QueryPrinterMapping, then
 * matches entries by client printer name, ignoring case. A name that matches nothing is recorded
 * as an entry-not-found error and does not stop the loop. Found mappings are converted to
 * XAPrinterDriverMapping and added to Items, while completed edits pass the affected client names
 * through Handler. MiscConverter splits each mapping's platform byte into an OS version and a
 * 64-bit flag, and rebuilds the byte from them when writing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obrotro.IMA;
using Obrotro.IMA.Interop;
using Obrotro.XenApp.Commands;

namespace Obrotro.XenApp.Service
{
    class PrinterDriverMappingModel : TraceModel<XAPrinterDriverMapping>
    {
        public PrinterDriverMappingModel(string msg)
            : base(msg) { }

        public GetPrinterDriverMappingResults GetPrinterDriverMappingResults
        {
            get { return new GetPrinterDriverMappingResults {Drivers = Items, ErrorItems = Handler.Errors}; }
        }

        /// <summary>
        /// Wildcard input filters the whole list; otherwise each name is looked up exactly, so a
        /// name that matches nothing produces an error.
        /// </summary>
        internal void GetPrinterDriversByName(string [] driverName)
        {
            if (CommandsService.IsWildcard(driverName))
                AddRange(GetAllPrinterDrivers(driverName));
            else
                AddRange(GetSpecificPrinterDrivers(driverName));
        }

        /// <summary>
        /// Each object causes its own GetSpecificPrinterDrivers call, and so its own
        /// QueryPrinterMapping; only ClientDriverName is read from each object.
        /// </summary>
        internal void GetPrinterDriversByObject(XAPrinterDriverMapping [] drivers)
        {
            foreach (XAPrinterDriverMapping drv in drivers)
                AddRange(GetSpecificPrinterDrivers(new string[]{drv.ClientDriverName}));
        }

        /// <summary>
        /// Iterator method: the query and its error check run only once the returned sequence is
        /// enumerated, and a failed query yields nothing.
        /// </summary>
        IEnumerable<XAPrinterDriverMapping> GetAllPrinterDrivers(string [] driverName)
        {
            PrinterMappingInfo [] drivers;
            if (Handler.CheckImaError(ImaInterop.Printer.QueryPrinterMapping(out drivers), LocalizedStrings.ErrorReadingDriversForFarm, "QueryPrinterMapping"))
            {
                foreach (PrinterMappingInfo drv in drivers)
                {
                    if (CommandsService.FilterStrings(driverName, drv.ClientPrinterName))
                        yield return ToXAPrinterDriverMapping(drv);
                }
            }
        }

        /// <summary>
        /// Yields at most one mapping per requested name, in the order of driverName (the first
        /// case-insensitive match). A missing name records a not-found error and enumeration
        /// continues with the next name.
        /// </summary>
        IEnumerable<XAPrinterDriverMapping> GetSpecificPrinterDrivers(string[] driverName)
        {
            PrinterMappingInfo [] drivers;
            if (Handler.CheckImaError(ImaInterop.Printer.QueryPrinterMapping(out drivers), LocalizedStrings.ErrorReadingDriversForFarm, "QueryPrinterMapping"))
            {
                foreach (string driver in driverName)
                {
                    PrinterMappingInfo info = drivers.Where(d => d.ClientPrinterName.Equals(driver, StringComparison.OrdinalIgnoreCase)).FirstOrDefault();
                    if (info != null)
                        yield return ToXAPrinterDriverMapping(info);
                    else
                        Handler.CheckImaError(ImaUtil.ImaResultEntryNotFound, LocalizedStrings.CannotFindDriver(driver), "QueryPrinterMapping", driver);
                }
            }
        }

        /// <summary>
        /// Returns the uid of the first case-insensitive match, or 0 after recording a not-found
        /// error; RemovePrinterDriverMapping treats 0 as missing.
        /// </summary>
        ulong GetPrinterDriverMappingUid(string driverName, PrinterMappingInfo [] drivers)
        {
            foreach (PrinterMappingInfo d in drivers)
                if (driverName.Equals(d.ClientPrinterName, StringComparison.OrdinalIgnoreCase))
                    return d.MappingUid;

            Handler.CheckImaError(ImaUtil.ImaResultEntryNotFound, LocalizedStrings.CannotFindDriver(driverName), "QueryPrinterMapping", driverName);
            return 0;
        }

        /// <summary>
        /// Returns the matching entry itself, not a copy, so callers can edit it; null means not
        /// found and the error is already recorded.
        /// </summary>
        PrinterMappingInfo GetPrinterDriverMappingInfo(string driverName, PrinterMappingInfo [] drivers)
        {
            foreach (PrinterMappingInfo d in drivers)
                if (driverName.Equals(d.ClientPrinterName, StringComparison.OrdinalIgnoreCase))
                    return d;

            Handler.CheckImaError(ImaUtil.ImaResultEntryNotFound, LocalizedStrings.CannotFindDriver(driverName), "QueryPrinterMapping", driverName);
            return null;
        }

        internal void RemovePrinterDriverMapping(XAPrinterDriverMapping [] drivers)
        {
            PrinterMappingInfo [] array;
            if(!Handler.CheckImaError(ImaInterop.Printer.QueryPrinterMapping(out array), LocalizedStrings.ErrorReadingDriversForFarm, "QueryPrinterMapping"))
                return;

            // Uids and names are collected side by side, so after one batch DeletePrinterMapping
            // call only names that resolved are passed through; unknown names were already
            // reported by GetPrinterDriverMappingUid.
            var deleteids = new List<ulong>();
            var deletenames = new List<string>();

            foreach (XAPrinterDriverMapping model in drivers)
            {
                ulong id = GetPrinterDriverMappingUid(model.ClientDriverName, array);
                if (id != 0)
                {
                    deleteids.Add(id);
                    deletenames.Add(model.ClientDriverName);
                }
            }

            // The result covers the whole batch: either every collected name is passed through, or
            // a single error is recorded for all of them.
            if (Handler.CheckImaError(ImaInterop.Printer.DeletePrinterMapping(deleteids.ToArray()), LocalizedStrings.ErrorRemovingDrivers, "DeletePrinterMapping"))
                Handler.AddPassThruItems(deletenames.ToArray());
        }

        internal void SetPrinterDriverMapping(XAPrinterDriverMapping [] drivers, XAPrinterDriverMapping template)
        {
            PrinterMappingInfo [] array;
            if (!Handler.CheckImaError(ImaInterop.Printer.QueryPrinterMapping(out array), LocalizedStrings.ErrorReadingDriversForFarm, "QueryPrinterMapping"))
                return;

            foreach (XAPrinterDriverMapping model in drivers)
            {
                // The matched entry from the queried array is changed in place and then written
                // back with UpdatePrinterMapping.
                PrinterMappingInfo drv = GetPrinterDriverMappingInfo(model.ClientDriverName, array);
                
                if(drv == null)
                    continue;
                
                Version ver;
                bool is64;
                // The current platform is decoded first so that template fields left null keep
                // their stored values; e.g. a template with only Is64Bit = true keeps the stored
                // OS version and switches just the bitness before re-encoding.
                MiscConverter.ToOSVersion(drv.Platform, out ver, out is64);
                // A non-null template name renames the mapping, but the error message and
                // pass-through item still use the old name from model.
                if(template.ClientDriverName != null)
                    drv.ClientPrinterName = template.ClientDriverName;
                
                if(template.ServerDriverName != null)
                    drv.ServerPrinterName = template.ServerDriverName;
                
                if(template.OSVersion != null)
                    ver = template.OSVersion;
                
                if(template.Is64Bit != null)
                    is64 = template.Is64Bit.Value;
                
                drv.Platform = MiscConverter.ToOSVersion(ver, is64);
                if (Handler.CheckImaError(ImaInterop.Printer.UpdatePrinterMapping(drv), LocalizedStrings.ErrorUpdatingDriver(model.ClientDriverName), "UpdatePrinterMapping"))
                    Handler.AddPassThruItem(model.ClientDriverName);
            }
        }

        internal void CreatePrinterDriverMapping(XAPrinterDriverMapping driver)
        {
            // AddPrinterMapping takes an array, so the single mapping is wrapped in a one-element
            // array.
            PrinterMappingCreate[] mappingCreate = new PrinterMappingCreate[] { ToPrinterMappingCreate(driver) };
            if (Handler.CheckImaError(ImaInterop.Printer.AddPrinterMapping(mappingCreate), LocalizedStrings.ErrorCreatingDriver(driver.ClientDriverName), "AddPrinterMapping", driver.ClientDriverName))
                 Handler.AddPassThruItem(driver.ClientDriverName);
        }

        static XAPrinterDriverMapping ToXAPrinterDriverMapping(PrinterMappingInfo driver)
        {
            Version version;
            bool is64;
            // The stored platform byte is decoded into the OSVersion and Is64Bit properties.
            MiscConverter.ToOSVersion(driver.Platform, out version, out is64);

            return new XAPrinterDriverMapping()
                       {
                           ClientDriverName = driver.ClientPrinterName,
                           ServerDriverName= driver.ServerPrinterName,
                           OSVersion = version,
                           Is64Bit = is64
                       };
        }

        static PrinterMappingCreate ToPrinterMappingCreate(XAPrinterDriverMapping driver)
        {
            // Is64Bit.Value requires the caller to have set Is64Bit; a null value throws
            // InvalidOperationException here.
            byte platform = MiscConverter.ToOSVersion(driver.OSVersion, driver.Is64Bit.Value);

            return new PrinterMappingCreate()
                     {
                         ClientPrinterName = driver.ClientDriverName,
                         ServerPrinterName = driver.ServerDriverName,
                         Platform = platform,
                     };
        }
    }
}
