/*
 * Lists, refreshes and replicates farm printer drivers through the IMA printer interop calls,
 * returning drivers as items and reporting failures through the shared error handler. Lookups by
 * name or id enumerate every driver in the farm and match in memory, comparing names
 * case-insensitively; lookups by server ask for that server's drivers directly. Missing drivers
 * are reported with the IMA entry-not-found code, so they appear among the handler's errors like
 * interop failures. Refresh and replication record each server or driver that succeeded as a
 * pass-through item rather than as items.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Obrotro.IMA;
using Obrotro.IMA.Interop;

using Obrotro.XenApp.Commands;

namespace Obrotro.XenApp.Service {
    internal class PrinterDriverModel : TraceModel<XAPrinterDriver> {
        public GetPrinterDriverResults GetPrinterDriverResults {
            get { return new GetPrinterDriverResults { Drivers = Items, ErrorItems = Handler.Errors }; }
        }

        public PrinterDriverModel(string msg) : base(msg) {
        }

        /// <summary>
        /// A null list refreshes the whole farm by passing uid 0, while an empty array does
        /// nothing. Unresolved servers are skipped and only successful ones are recorded.
        /// </summary>
        internal void UpdatePrinterInfo(string[] serverName) {
            if (serverName == null) {
                Handler.CheckImaError(ImaInterop.Printer.UpdatePrintersForServer(0),
                    LocalizedStrings.ErrorUpdatingPrintersForFarm, "UpdatePrintersForServer", null);
                return;
            }

            foreach (string server in serverName) {
                ulong serverUid = ServerConverter.GetServerUid(server, this.Handler);
                if (serverUid == 0)
                    continue;

                if (Handler.CheckImaError(ImaInterop.Printer.UpdatePrintersForServer(serverUid),
                    LocalizedStrings.ErrorUpdatingPrintersForServer(server), "UpdatePrintersForServer", serverUid)) {
                    Handler.AddPassThruItem(server);
                }
            }
        }

        internal void GetPrinterDriversByName(string[] driverName) {
            // Wildcard patterns are filtered across the whole farm, where no match is silent;
            // exact names go through the specific lookup, which reports each name it cannot find.
            if (CommandsService.IsWildcard(driverName)) {
                AddRange(GetAllPrinterDrivers(driverName));
            } else {
                AddRange(GetSpecificPrinterDrivers(driverName));
            }
        }

        internal void GetPrinterDriversByObject(XAPrinterDriver[] drivers) {
            // Only the DriverId of each object is used, so the drivers are looked up afresh in the
            // farm.
            AddRange(GetSpecificPrinterDrivers(drivers.Select(d => d.DriverId).ToArray()));
        }

        /// <summary>
        /// As an iterator, EnumFarmDrivers runs only when the sequence is enumerated, e.g. by
        /// AddRange, and runs again on each enumeration. Drivers here are built with a null server
        /// name.
        /// </summary>
        internal IEnumerable<XAPrinterDriver> GetAllPrinterDrivers(string[] driverName) {
            ImaDriverInfo[] drivers;
            if (Handler.CheckImaError(ImaInterop.Printer.EnumFarmDrivers(out drivers),
                LocalizedStrings.ErrorReadingDriversForFarm, "EnumFarmDrivers", null)) {
                foreach (var driver in drivers) {
                    if (CommandsService.FilterStrings(driverName,
                        new string[] { driver.DriverName })) {
                        yield return MiscConverter.ToXAPrinterDriver(driver, null);
                    }
                }
            }
        }

        internal IEnumerable<XAPrinterDriver> GetSpecificPrinterDrivers(string[] driverName) {
            ImaDriverInfo[] drivers;
            if (Handler.CheckImaError(ImaInterop.Printer.EnumFarmDrivers(out drivers),
                LocalizedStrings.ErrorReadingDriversForFarm, "EnumFarmDrivers", null)) {
                // allDrivers is a deferred Select, so the conversion runs over the farm list again
                // for every requested name. Each name matches a driver's name ignoring case or its
                // DriverId exactly, and only the first match is returned.
                IEnumerable<XAPrinterDriver> allDrivers = drivers.Select(d => MiscConverter.ToXAPrinterDriver(d, null));
                foreach (var driver in driverName) {
                    var foundDriver = from d in allDrivers
                                      where d.DriverName.Equals(driver, StringComparison.OrdinalIgnoreCase)
                                            || d.DriverId == driver
                                      select d;

                    XAPrinterDriver foundDriverObject = foundDriver.FirstOrDefault();
                    if (foundDriverObject != null) {
                        yield return foundDriverObject;
                    } else {
                        // A name with no match is reported as an entry-not-found error, and the
                        // remaining names are still searched.
                        Handler.CheckImaError(ImaUtil.ImaResultEntryNotFound,
                            LocalizedStrings.CannotFindDriver(driver), "EnumFarmDrivers",
                            driver);
                    }
                }
            }
        }

        internal void GetPrinterDriversByServer(string[] servers) {
            if (servers == null) throw new ArgumentNullException("servers");

            foreach (string server in servers) {
                ulong serverUid = ServerConverter.GetServerUid(server, this.Handler);
                if (serverUid == 0)
                    continue;

                ImaDriverInfo[] drivers;
                if (Handler.CheckImaError(ImaInterop.Printer.EnumDrivers(serverUid, out drivers),
                    LocalizedStrings.ErrorReadingDriversForServer(server), "EnumDrivers", null)) {
                    // Each driver from this call carries the server name in upper case, unlike
                    // farm-wide lookups which pass null.
                    AddRange(drivers.Select(driver => MiscConverter.ToXAPrinterDriver(driver, server.ToUpperInvariant())));
                }
            }
        }

        /// <summary>
        /// Targets that do not resolve are dropped and the rest still receive drivers; the call
        /// ends only if none resolve. An empty source passes uid 0, while a named source that does
        /// not resolve ends the whole call.
        /// </summary>
        internal void ReplicatePrinterDriver(string[] drivers, string source,
            string[] target, bool overwrite) {
            ulong[] targetUid =
                target.Select(t => new { t, uid = ServerConverter.GetServerUid(t, this.Handler) })
                    .Where(a => a.uid != 0)
                    .Select(a => a.uid)
                    .ToArray();
            if (targetUid.Length == 0)
                return;

            ulong sourceUid = 0;
            if (!string.IsNullOrEmpty(source)) {
                sourceUid = ServerConverter.GetServerUid(source, this.Handler);
                if (sourceUid == 0)
                    return;
            }

            ImaDriverInfo[] sourceDrivers;
            if (!Handler.CheckImaError(ImaInterop.Printer.EnumFarmDrivers(out sourceDrivers),
                LocalizedStrings.ErrorReadingDriversForFarm, "EnumFarmDrivers", null)) {
                return;
            }

            // Each entry is first checked against the farm list by name (ignoring case) or by uid
            // string, then resolved to a uid through GetDriverUidByName, which enumerates the farm
            // again for names.
            foreach (string driver in drivers) {
                var foundDriver = from
                                  d in sourceDrivers
                                  where
                                      d.DriverName.Equals(driver, StringComparison.OrdinalIgnoreCase) ||
                                      ImaUtil.ToUidString(d.DriverUid) == driver
                                  select d;

                var foundDriverObject = foundDriver.FirstOrDefault();
                if (foundDriverObject == null) {
                    Handler.CheckImaError(ImaUtil.ImaResultEntryNotFound,
                        LocalizedStrings.CannotFindDriver(driver), "EnumFarmDrivers",
                        driver);
                    // A missing driver is skipped, and the drivers after it in the list are still
                    // processed.
                    continue;
                }

                ulong driverUid = GetDriverUidByName(driver, Handler);
                if (driverUid == 0)
                    continue;

                // The flag, source and target uids are the same for every driver; only the driver
                // uid changes from one call to the next.
                ushort flag = 0;
                if (overwrite)
                    flag |= 1;

                if (Handler.CheckImaError(ImaInterop.Printer.ReplicateDrivers(flag, driverUid, sourceUid, targetUid),
                    LocalizedStrings.ErrorCreatingAutoReplicatedDriver(driver), "ReplicateDrivers", driver)) {
                    Handler.AddPassThruItem(driver);
                }
            }
        }

        /// <summary>
        /// An id-form string is parsed straight to a uid without checking the farm; any other
        /// string is matched by name ignoring case. Returns 0 on a failed enumeration or no match,
        /// with the error passed to handler, so callers treat 0 as failure.
        /// </summary>
        public static ulong GetDriverUidByName(string driverName, ErrorHandler handler) {
            if (CommandsService.IsId(driverName)) {
                return ImaUtil.UidStringToUInt64(driverName);
            } else {
                ImaDriverInfo[] drivers;
                if (!handler.CheckImaError(ImaInterop.Printer.EnumFarmDrivers(out drivers),
                        LocalizedStrings.ErrorReadingDriversForFarm, "EnumFarmDrivers", null)) {
                    return 0;
                }

                var foundDriver = from d in drivers
                                  where d.DriverName.Equals(driverName, StringComparison.OrdinalIgnoreCase)
                                  select d;

                ImaDriverInfo foundDriverObject = foundDriver.FirstOrDefault();
                if (foundDriverObject == null) {
                    handler.CheckImaError(ImaUtil.ImaResultEntryNotFound,
                        LocalizedStrings.CannotFindDriver(driverName), "EnumFarmDrivers", driverName);
                    return 0;
                }

                return foundDriverObject.DriverUid;
            }
        }
    }
}
