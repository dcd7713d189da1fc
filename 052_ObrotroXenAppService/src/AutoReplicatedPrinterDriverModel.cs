/*
 * Lists, creates and removes auto-replicated printer driver entries. Each operation first queries
 * the full set of entries from IMA and, where it needs names, converts each entry so that its
 * server and driver uids become names, which it then matches case-insensitively. Lookups either
 * match exact names or apply wildcard filters. Removal maps the requested drivers to uids and
 * removes them in one call. Creation checks the server, rejects a driver that is already listed,
 * resolves the driver uid and then calls ReplicateDrivers. Failures are recorded on Handler, and
 * names that succeed are added as pass-through items.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using Obrotro.IMA;
using Obrotro.IMA.Interop;
using Obrotro.XenApp.Commands;

namespace Obrotro.XenApp.Service
{
    internal class AutoReplicatedPrinterDriverModel : TraceModel<XAAutoReplicatedPrinterDriver>
    {
        public AutoReplicatedPrinterDriverModel(string msg)
          : base(msg)
        {
        }

        public GetAutoReplicatedPrinterDriverResults GetAutoReplicatedPrinterDriverResults
        {
            get
            {
                return new GetAutoReplicatedPrinterDriverResults
                {
                    Drivers = this.Items,
                    ErrorItems = this.Handler.Errors
                };
            }
        }

        internal void GetPrinterDriversByName(string[] driverName, string serverName)
        {
            // The whole array is sent down one path, chosen by whether IsWildcard reports
            // wildcards in it.
            if (CommandsService.IsWildcard(driverName))
            {
                this.AddRange(GetAllPrinterDrivers(driverName, serverName));
            }
            else
            {
                this.AddRange(GetSpecificPrinterDrivers(driverName, serverName));
            }
        }

        /// <summary>
        /// Each driver object runs its own query of the full entry list, so N drivers mean N
        /// queries.
        /// </summary>
        internal void GetPrinterDriversByObject(XAAutoReplicatedPrinterDriver[] drivers)
        {
            foreach (XAAutoReplicatedPrinterDriver driver in drivers)
            {
                AddRange(GetSpecificPrinterDrivers(new string[] { driver.DriverName }, driver.ServerName));
            }
        }

        // Returns the driver list. Does not add to model for speed efficiency
        internal IEnumerable<XAAutoReplicatedPrinterDriver> GetSpecificPrinterDrivers(string[] driverName, string serverName)
        {
            // This is an iterator: the query runs only when the caller enumerates the result, and
            // a failed query yields nothing.
            AutoReplicatedDriver[] imaDrivers;
            if (!Handler.CheckImaError(ImaInterop.Printer.QueryAutoReplicateDriversObjects(out imaDrivers), LocalizedStrings.ErrorReadingAutoReplicatedDrivers, "QueryAutoReplicateDriversObjects", null))
                yield break;

            // The Select is lazy, so each Where in the loop below converts entries again. For
            // example, 3 names over 10 entries can mean up to 30 conversions, each with its own
            // name lookups; FirstOrDefault stops a pass at the first match.
            IEnumerable<XAAutoReplicatedPrinterDriver> allDrivers = imaDrivers.Select(ToXAAutoReplicatedPrinterDriver);
            foreach (string driver in driverName)
            {
                // A null serverName matches an entry on any server, and only the first matching
                // entry is returned for each name.
                XAAutoReplicatedPrinterDriver reportedDriver = allDrivers.Where(d => d.DriverName.Equals(driver, StringComparison.OrdinalIgnoreCase)
                    && (serverName == null || String.Equals(d.ServerName, serverName, StringComparison.OrdinalIgnoreCase))).FirstOrDefault();
                if (reportedDriver != null)
                {
                    yield return reportedDriver;
                }
                else
                {
                    // A name with no match records an entry-not-found error and the loop goes on
                    // to the next name.
                    Handler.CheckImaError(ImaUtil.ImaResultEntryNotFound, LocalizedStrings.CannotFindDriver(driver), "QueryAutoReplicateDriversObjects", driver);
                }
            }
        }

        // Does not add to model for speed efficiency
        internal IEnumerable<XAAutoReplicatedPrinterDriver> GetAllPrinterDrivers(string[] driverName, string serverName)
        {
            AutoReplicatedDriver[] imaDrivers;
            if (!Handler.CheckImaError(ImaInterop.Printer.QueryAutoReplicateDriversObjects(out imaDrivers), LocalizedStrings.ErrorReadingAutoReplicatedDrivers, "QueryAutoReplicateDriversObjects", null))
                yield break;

            IEnumerable<XAAutoReplicatedPrinterDriver> allDrivers = imaDrivers.Select(ToXAAutoReplicatedPrinterDriver);
            foreach (XAAutoReplicatedPrinterDriver driver in allDrivers)
            {
                // check if filters match
                if (!CommandsService.FilterStrings(driverName, new string[] { driver.DriverName }))
                    continue;
                // The server filter is applied only when a server name is given; otherwise drivers
                // on all servers pass.
                if (serverName != null && !CommandsService.FilterStrings(new string[] { serverName }, new string[] { driver.ServerName }))
                    continue;

                yield return driver;
            }
        }

        /// <summary>
        /// Reports a not-found error when nothing matches.
        /// </summary>
        private ulong GetReplicatedDriverUid(string driverName, string serverName, AutoReplicatedDriver[] drivers)
        {
            return GetReplicatedDriverUid(driverName, serverName, drivers, false);
        }

        /// <summary>
        /// Linear search that converts each entry before comparing it; 0 is the not-found result
        /// that callers test for.
        /// </summary>
        private ulong GetReplicatedDriverUid(string driverName, string serverName, AutoReplicatedDriver[] drivers, bool skipError)
        {
            foreach (AutoReplicatedDriver d in drivers)
            {
                XAAutoReplicatedPrinterDriver converted = ToXAAutoReplicatedPrinterDriver(d);
                if (driverName.Equals(converted.DriverName, StringComparison.OrdinalIgnoreCase)
                  && (serverName == null || serverName.Equals(converted.ServerName, StringComparison.OrdinalIgnoreCase)))
                {
                    return d.DriverUid;
                }
            }
            // Create passes skipError as true so it can use this as an existence check without
            // logging a false error.
            if (!skipError)
                Handler.CheckImaError(ImaUtil.ImaResultEntryNotFound, LocalizedStrings.CannotFindDriver(driverName), "QueryAutoReplicateDriversObjects", driverName);
            return 0;
        }

        internal void RemoveAutoReplicatedPrinterDrivers(XAAutoReplicatedPrinterDriver[] drivers)
        {
            AutoReplicatedDriver[] imaDrivers;
            if (!Handler.CheckImaError(ImaInterop.Printer.QueryAutoReplicateDriversObjects(out imaDrivers), LocalizedStrings.ErrorReadingAutoReplicatedDrivers, "QueryAutoReplicateDriversObjects", null))
                return;

            // The uids and names lists grow in step; drivers that don't resolve are left out, and
            // the removal below still runs with whatever remains.
            List<ulong> uids = new List<ulong>();
            List<string> names = new List<string>();
            foreach (XAAutoReplicatedPrinterDriver driver in drivers)
            {
                ulong uid = GetReplicatedDriverUid(driver.DriverName, driver.ServerName, imaDrivers);

                if (uid != 0)
                {
                    uids.Add(uid);
                    names.Add(driver.DriverName);
                }
            }

            // Removal is one batch call, and the names are passed through only if the whole call
            // succeeds.
            if (Handler.CheckImaError(ImaInterop.Printer.RemoveAutoReplicateDriversObject(uids.ToArray()), LocalizedStrings.ErrorRemovingPrinters, "RemoveAutoReplicateDriversObject", null))
            {
                Handler.AddPassThruItems(names.ToArray());
            }
        }

        internal void CreateAutoReplicatedPrinterDriver(XAAutoReplicatedPrinterDriver driver)
        {
            // server uid
            ulong serverUid = 0;
            // An empty or null server name leaves serverUid at 0, and that 0 is passed to
            // ReplicateDrivers as is.
            if (!String.IsNullOrEmpty(driver.ServerName))
            {
                serverUid = ServerConverter.GetServerUid(driver.ServerName, Handler);
                // if this was specified and we couldn't find it, we should give up
                if (serverUid == 0)
                    return;
            }

            AutoReplicatedDriver[] drivers;
            if (!Handler.CheckImaError(ImaInterop.Printer.QueryAutoReplicateDriversObjects(out drivers), LocalizedStrings.ErrorReadingAutoReplicatedDrivers, "QueryAutoReplicateDriversObjects", null))
                return;

            // A duplicate is checked against the server name as given; a null name matches an
            // existing entry on any server.
            if (GetReplicatedDriverUid(driver.DriverName, driver.ServerName, drivers, true) != 0)
            {
                this.Handler.AddError(LocalizedStrings.ErrorDriverIsAlreadyInTheList(driver.DriverName), "QueryAutoReplicateDriversObjects", IMAResult.Failure, driver.DriverName);
                return;
            }

            // driver uid
            ulong uid = PrinterDriverModel.GetDriverUidByName(driver.DriverName, Handler);
            // A driver uid of 0 means the name didn't resolve, so creation stops here.
            if (uid == 0)
                return;

            // set a bitmask with the xenapp platform and the overwrite flag if needed
            ushort flags = (ushort)2;
            // Overwrite must hold a value. When it is true, the flags become 2 | 1 = 3; otherwise
            // they stay 2.
            if (driver.Overwrite.Value)
            {
                flags |= (ushort)1;
            }

            if (!Handler.CheckImaError(ImaInterop.Printer.ReplicateDrivers(flags, uid, serverUid, new ulong[0]), LocalizedStrings.ErrorCreatingAutoReplicatedDriver(driver.DriverName), "ReplicateDrivers", driver.DriverName))
                return;

            this.Handler.AddPassThruItem(driver.DriverName);
        }

        /// <summary>
        /// Lookup failures are recorded but don't stop the conversion: a uid of 0 or a failed
        /// lookup leaves that name null, which later name comparisons must tolerate.
        /// </summary>
        private XAAutoReplicatedPrinterDriver ToXAAutoReplicatedPrinterDriver(AutoReplicatedDriver driver)
        {
            // server name
            string serverName = null;
            if (driver.ServerUid != 0)
                this.Handler.CheckImaError(ImaInterop.MFSrv.GetNameByUid(driver.ServerUid, out serverName), LocalizedStrings.CannotFindServerUid(ImaUtil.ToUidString(driver.ServerUid)), "GetNameByUid", driver.ServerUid);

            // driver name
            string driverName = null;
            // The entry's DriverName is a numeric id that GetDriverInfo2 resolves to a name; the
            // platform it returns is not used.
            if (driver.DriverName != 0)
            {
                byte platform;
                this.Handler.CheckImaError(ImaInterop.Printer.GetDriverInfo2(driver.DriverName, out driverName, out platform), LocalizedStrings.ErrorReadingDriversForFarm, "GetDriverInfo2", driver.DriverName);
            }

            return new XAAutoReplicatedPrinterDriver
            {
                DriverName = driverName,
                ServerName = serverName,
                Overwrite = driver.Overwrite,
                DriverId = ImaUtil.ToUidString(driver.DriverUid),
            };
        }
    }
}
