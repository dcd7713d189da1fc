/*
 * Reads, adds, removes and updates printer driver compatibility entries, the driver security
 * objects, through IMA interop calls. Found entries are added to the model's items and failures go
 * to its handler's error list. Every path starts from the full farm list returned by
 * QueryDriverSecurityObjects and decodes each entry's platform byte into an OS version and
 * bitness. Lookups filter that list by name, version and bitness; remove and set match each
 * requested driver by name, ignoring case, and by its encoded platform byte. Successful writes are
 * recorded as pass-through items by driver name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obrotro.IMA;
using Obrotro.IMA.Interop;
using Obrotro.XenApp.Commands;

namespace Obrotro.XenApp.Service
{
    class PrinterDriverCompatibilityModel : TraceModel<XAPrinterDriverCompatibility>
    {
        #region Constructors

        public PrinterDriverCompatibilityModel(string msg)
            : base(msg)
        {
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Builds a new result object on every read from the current Items and Handler.Errors, so
        /// read it only after the query or change calls have run.
        /// </summary>
        public GetPrinterDriverCompatibilityResults GetPrinterDriverCompatibilityResults
        {
            get
            {
                return new GetPrinterDriverCompatibilityResults
                {
                    Drivers = Items,
                    ErrorItems = Handler.Errors
                };
            }
        }

        #endregion Properties

        #region IMA API Calls

        internal void GetPrinterDriversByName(string[] driverName, Version ver, bool? is64Bit)
        {
            // Wildcard patterns only filter the farm list. Exact names also record a not-found
            // error for each name that matches no entry.
            if (CommandsService.IsWildcard(driverName))
            {
                AddRange(GetAllPrinterDrivers(driverName, ver, is64Bit));
            }
            else
            {
                AddRange(GetSpecificPrinterDrivers(driverName, ver, is64Bit));
            }
        }

        internal void GetPrinterDriversByObject(XAPrinterDriverCompatibility[] drivers)
        {
            foreach (XAPrinterDriverCompatibility driver in drivers)
            {
                // Each object is looked up on its own, using its own OS version and bitness as
                // filters, so the farm is queried once per driver.
                AddRange(GetSpecificPrinterDrivers(new[] { driver.DriverName }, driver.OSVersion, driver.Is64Bit));
            }
        }

        /// <summary>
        /// This is a lazy iterator: the IMA query runs only when the result is enumerated, and
        /// again on every enumeration. If CheckImaError reports a failed query, the sequence is
        /// empty.
        /// </summary>
        private IEnumerable<XAPrinterDriverCompatibility> GetAllPrinterDrivers(string[] driverName, Version ver, bool? is64Bit)
        {
            ImaDriverSecurityInfo[] drivers;
            if (!Handler.CheckImaError(ImaInterop.Printer.QueryDriverSecurityObjects(out drivers), LocalizedStrings.ErrorReadingDriversForFarm, "QueryDriverSecurityObjects", null))
            {
                yield break;
            }
            foreach (ImaDriverSecurityInfo driver in drivers)
            {
                Version osver;
                bool bit64;
                // Splits the platform byte into an OS version and a 64-bit flag, which the filters
                // below and the conversion both use.
                MiscConverter.ToOSVersion(driver.Platform, out osver, out bit64);
                
                // A null ver matches any OS version; otherwise the decoded version must be equal.
                if (!CommandsService.FilterStrings(driverName, new string[] { driver.DriverName }) || (ver != null && osver != ver))
                {
                    continue;
                }
                // A null is64Bit matches both 32-bit and 64-bit entries.
                if (is64Bit.HasValue && bit64 != is64Bit)
                {
                    continue;
                }

                yield return ToXAPrinterDriverCompatibility(driver);
            }
        }

        private IEnumerable<XAPrinterDriverCompatibility> GetSpecificPrinterDrivers(string[] driverName, Version ver, bool? is64Bit)
        {
            // compatibility is lazy, so each Any() in the loop and the caller's AddRange each run
            // a fresh query. For names {"A","B"} where only A exists, one error is added for B and
            // A's entries are still returned.
            IEnumerable<XAPrinterDriverCompatibility> compatibility = GetAllPrinterDrivers(driverName, ver, is64Bit);

            foreach (string driver in driverName)
            {
                // The name match ignores case, and the version and bitness tests repeat the
                // filter, so a name that exists only on another platform still counts as not
                // found.
                if (!compatibility.Where(d => d.DriverName.Equals(driver, StringComparison.OrdinalIgnoreCase) && (ver == null || d.OSVersion == ver) && ((is64Bit == null) || (d.Is64Bit == is64Bit))).Any())
                {
                    Handler.AddError(LocalizedStrings.DriverDoesNotExist, "PrinterDriverCompatibilityNotFound", ImaUtil.ImaResultEntryNotFound, new XAPrinterDriverCompatibility { DriverName = driver });
                }
            }

            return compatibility;
        }

        #endregion IMA API Calls

        #region SDK API Calls

        internal void CreatePrinterDriverCompatibility(XAPrinterDriverCompatibility driver)
        {
            // Is64Bit and Allowed must be set; .Value throws InvalidOperationException when they
            // are null.
            byte os = driver.OSVersion.ToOSVersion(driver.Is64Bit.Value);
            ImaDriverName[] driverNames = new[] { new ImaDriverName { DriverName = driver.DriverName } };
            if (Handler.CheckImaError(ImaInterop.Printer.AddDriverSecurityObject(driver.Allowed.Value, os, driverNames), LocalizedStrings.ErrorCreatingDriver(driver.DriverName), "AddDriverSecurityObject", driver.DriverName))
            {
                Handler.AddPassThruItem(driver.DriverName);
            }
        }

        /// <summary>
        /// Returns the first entry matching both name and platform. When none matches it records a
        /// not-found error and returns 0, which callers treat as absent.
        /// </summary>
        private ulong GetPrinterDriverCompatibilityUid(string driverName, byte os, ImaDriverSecurityInfo[] drivers)
        {
            foreach (ImaDriverSecurityInfo driver in drivers)
            {
                if (driverName.Equals(driver.DriverName, StringComparison.OrdinalIgnoreCase) && os == driver.Platform)
                {
                    return driver.SecurityUid;
                }
            }
            Handler.CheckImaError(ImaUtil.ImaResultEntryNotFound, LocalizedStrings.CannotFindDriver(driverName), "QueryDriverSecurityObjects", driverName);
            return 0;
        }

        /// <summary>
        /// Same matching as the uid lookup, but returns the whole entry so its current fields can
        /// be kept. Returns null after recording a not-found error.
        /// </summary>
        private ImaDriverSecurityInfo GetPrinterDriverSecurityInfo(string driverName, byte os, ImaDriverSecurityInfo[] drivers)
        {
            foreach (ImaDriverSecurityInfo driver in drivers)
            {
                if (driverName.Equals(driver.DriverName, StringComparison.OrdinalIgnoreCase) && os == driver.Platform)
                {
                    return driver;
                }
            }
            Handler.CheckImaError(ImaUtil.ImaResultEntryNotFound, LocalizedStrings.CannotFindDriver(driverName), "QueryDriverSecurityObjects", driverName);
            return null;
        }

        internal void RemovePrinterDriverCompatibility(XAPrinterDriverCompatibility[] drivers)
        {
            ImaDriverSecurityInfo[] allDrivers;
            if (!Handler.CheckImaError(ImaInterop.Printer.QueryDriverSecurityObjects(out allDrivers), LocalizedStrings.ErrorReadingDriversForFarm, "QueryDriverSecurityObjects", null))
            {
                return;
            }

            // Parallel lists: the uids to delete, and the names reported once the delete succeeds.
            // Drivers that are not found are left out of both.
            List<ulong> driversToDelete = new List<ulong>();
            List<string> driverNames = new List<string>();
            foreach (XAPrinterDriverCompatibility driver in drivers)
            {
                var os = driver.OSVersion.ToOSVersion(driver.Is64Bit.Value);
                var uid = GetPrinterDriverCompatibilityUid(driver.DriverName, os, allDrivers);
                if (uid != 0)
                {
                    driversToDelete.Add(uid);
                    driverNames.Add(driver.DriverName);
                }
            }

            // One delete call covers all found uids. Names are reported only if the whole batch
            // succeeds.
            if (Handler.CheckImaError(ImaInterop.Printer.DeleteDriverSecurityObject(driversToDelete.ToArray()), LocalizedStrings.ErrorRemovingDrivers, "DeleteDriverSecurityObject", null))
            {
                Handler.AddPassThruItems(driverNames.ToArray());
            }
        }

        internal void SetPrinterDriverCompatibility(XAPrinterDriverCompatibility[] drivers, XAPrinterDriverCompatibility template)
        {
            ImaDriverSecurityInfo[] allDrivers;
            if (!Handler.CheckImaError(ImaInterop.Printer.QueryDriverSecurityObjects(out allDrivers), LocalizedStrings.ErrorReadingDriversForFarm, "QueryDriverSecurityObjects", null))
            {
                return;
            }

            // Each driver is updated with its own call, so one failure does not stop the rest.
            // Drivers that are not found are skipped after their error is recorded.
            foreach (XAPrinterDriverCompatibility driver in drivers)
            {
                var os = driver.OSVersion.ToOSVersion(driver.Is64Bit.Value);
                ImaDriverSecurityInfo driverToUpdate = GetPrinterDriverSecurityInfo(driver.DriverName, os, allDrivers);
                if (driverToUpdate != null)
                {
                    // Allowed is the only field taken from the template; a null template value
                    // keeps the entry's current setting.
                    if (template.Allowed != null)
                    {
                        driverToUpdate.Allowed = template.Allowed.Value;
                    }

                    // Sends back the queried uid and name with the request's platform byte, which
                    // equals the entry's platform because the lookup matched on it.
                    if (Handler.CheckImaError(ImaInterop.Printer.UpdateDriverSecurityObject(driverToUpdate.SecurityUid, driverToUpdate.Allowed, driverToUpdate.DriverName, os), LocalizedStrings.ErrorUpdatingDriver(driver.DriverName), "UpdateDriverSecurityObject", null))
                    {
                        Handler.AddPassThruItem(driver.DriverName);
                    }
                }
            }
        }

        #endregion SDK API Calls

        #region Conversion Methods

        /// <summary>
        /// Decodes the platform byte with the ToOSVersion extension and copies the name and Allowed
        /// flag unchanged.
        /// </summary>
        private static XAPrinterDriverCompatibility ToXAPrinterDriverCompatibility(ImaDriverSecurityInfo driver)
        {
            Version osVersion;
            bool is64Bit;
            driver.Platform.ToOSVersion(out osVersion, out is64Bit);
            
            return new XAPrinterDriverCompatibility
            {
                DriverName = driver.DriverName,
                OSVersion = osVersion,
                Is64Bit = is64Bit,
                Allowed = driver.Allowed
            };
        }

        #endregion Conversion Methods
    }
}
