/*
 * Declares the Printer subsystem calls, each routed Best and returning an IMAResult with data in
 * out parameters. Objects are addressed mostly by ulong uid. GetPrinterUids and GetDriverUidByName
 * turn names into uids for the uid-keyed calls. Adds and deletes mostly take arrays, while several
 * updates take a single record.
 */
using Obrotro.IMA;
using System;

namespace Obrotro.IMA.Interop
{
    #region Interface
    [SubSystemInterface(SubSystemId.Printer)]
    public interface IPrinter
    {
        [EventHandler(39, Routing = EventRouting.Best)]
        IMAResult GetPrinterServerData(ulong[] serverUids, out ImaNetworkDcpsPrint[] settings);

        [EventHandler(640, Routing = EventRouting.Best)]
        IMAResult SetPrintingBandwidth(PrinterBandwidth[] printers);

        [EventHandler(773, Routing = EventRouting.Best)]
        IMAResult GetPrinterConnections(bool readFromLhc, bool filterDisallowedDrivers, ulong[] uids, out ImaPrinterConnection[] printers);

        [EventHandler(774, Routing = EventRouting.Best)]
        IMAResult SetPrinterConnection(ImaPrinterConnection printer);

        [EventHandler(779, Routing = EventRouting.Best)]
        IMAResult CreatePrinterConnections(ImaPrinterConnectionCreate[] printers, out ImaPrinterConnectionResult[] results);

        [EventHandler(781, Routing = EventRouting.Best)]
        IMAResult DeletePrinterConnections(ulong[] uids);

        [EventHandler(776, Routing = EventRouting.Best)]
        IMAResult CleanupPrinterConnections();

        #region Printer Management Native
        #region PmMapper

        /// <summary>
        /// One lookup returns both the printer uid and its driver uid from a printer name and a
        /// server name.
        /// </summary>
        [EventHandler(29, Routing = EventRouting.Best)]
        IMAResult GetPrinterUids(string printer, string server, out ulong printerUid, out ulong driverUid);

        [EventHandler(37, Routing = EventRouting.Best)]
        IMAResult EnumFarmPrinters2(out ImaFarmPrinter[] printers);

        [EventHandler(23, Routing = EventRouting.Best)]
        IMAResult GetDriverNameForPrinter(ulong printerUid, out string driverName);

        [EventHandler(21, Routing = EventRouting.Best)]
        IMAResult UpdatePrintersForServer(ulong serverUid);

        /// <summary>
        /// Connecting takes user, byte-array password and domain, but disconnecting takes only the
        /// server name. RefreshNetworkServer addresses a server by uid and takes credentials again.
        /// </summary>
        [EventHandler(1, Routing = EventRouting.Best)]
        IMAResult ConnectNetworkServer(string server, string user, byte[] pwd, string domain);

        [EventHandler(27, Routing = EventRouting.Best)]
        IMAResult DisconnectNetworkServerByName(string server);

        [EventHandler(5, Routing = EventRouting.Best)]
        IMAResult EnumFarmDrivers(out ImaDriverInfo[] drivers);

        [EventHandler(9, Routing = EventRouting.Best)]
        IMAResult EnumDrivers(ulong serverUid, out ImaDriverInfo[] drivers);

        [EventHandler(265, Routing = EventRouting.Best)]
        IMAResult QueryAutoReplicateDriversObjects(out AutoReplicatedDriver[] drivers);

        /// <summary>
        /// os is a byte here and in the driver security calls, but a uint in GetDriverUidByName, so
        /// values pass between them by widening.
        /// </summary>
        [EventHandler(33, Routing = EventRouting.Best)]
        IMAResult GetDriverInfo2(ulong driverUid, out string name, out byte os);

        #endregion
        #region PmClient

        [EventHandler(580, Routing = EventRouting.Best)]
        IMAResult EnumDosAndWinCEClientPrinters(out ClientPrinterInfo[] printers);

        #endregion
        #region PmSecurity

        [EventHandler(422, Routing = EventRouting.Best)]
        IMAResult QueryDriverSecurityObjects(out ImaDriverSecurityInfo[] drivers);

        #endregion
        #region PmPrnMap

        [EventHandler(390, Routing = EventRouting.Best)]
        IMAResult QueryPrinterMapping(out PrinterMappingInfo[] printers);

        #endregion
        #region PmDiscover

        [EventHandler(19, Routing = EventRouting.Best)]
        IMAResult EnumNetworkServers(out NetworkPrintServer[] servers);

        /// <summary>
        /// These two take user and password but no domain, unlike ConnectNetworkServer and
        /// RefreshNetworkServer.
        /// </summary>
        [EventHandler(778, Routing = EventRouting.Best)]
        IMAResult EnumNetworkPrinters(string user, byte[] pwd, string path, byte printerType, out NetworkPrinterEnumInfo[] printers);

        [EventHandler(777, Routing = EventRouting.Best)]
        IMAResult GetPrinterInfo(string user, byte[] pwd, string serverName, string printerName, out string name, out string driver, out string location);

        [EventHandler(15, Routing = EventRouting.Best)]
        IMAResult RefreshNetworkServer(ulong uid, string user, byte[] pwd, string domain);

        #endregion
        #region PmConfig
        /// <summary>
        /// Client auto-created printers are added and edited as ClientPrinterInfo arrays, the type
        /// EnumDosAndWinCEClientPrinters returns, but deleted by uid array.
        /// </summary>
        [EventHandler(564, Routing = EventRouting.Best)]
        IMAResult DeleteClientAutoCreatedPrinters(ulong[] printerUids);

        [EventHandler(562, Routing = EventRouting.Best)]
        IMAResult AddClientAutoCreatedPrinters(ClientPrinterInfo[] printers);

        [EventHandler(566, Routing = EventRouting.Best)] 
        IMAResult EditClientAutoCreatedPrinters(ClientPrinterInfo[] printers);

        [EventHandler(263, Routing = EventRouting.Best)]
        IMAResult RemoveAutoReplicateDriversObject(ulong[] uids);

        /// <summary>
        /// This takes a ushort options value, one driver uid, one server uid and an array of
        /// destination uids.
        /// </summary>
        [EventHandler(256, Routing = EventRouting.Best)]
        IMAResult ReplicateDrivers(ushort options, ulong driverUid, ulong serverUid, ulong[] destUids);

        [EventHandler(35, Routing = EventRouting.Best)]
        IMAResult GetDriverUidByName(string driverName, uint os, out ulong driverUid);

        /// <summary>
        /// On add, one allowed flag and one os value apply to the whole driverNames array. Update
        /// changes a single entry by uid, and delete takes a uid array.
        /// </summary>
        [EventHandler(416, Routing = EventRouting.Best)]
        IMAResult AddDriverSecurityObject(bool allowed, byte os, ImaDriverName[] driverNames);

        [EventHandler(418, Routing = EventRouting.Best)]
        IMAResult UpdateDriverSecurityObject(ulong uid, bool allowed, string driverName, byte os);

        [EventHandler(420, Routing = EventRouting.Best)]
        IMAResult DeleteDriverSecurityObject(ulong[] uids);
        
        [EventHandler(388, Routing = EventRouting.Best)]
        IMAResult DeletePrinterMapping(ulong[] uids);

        /// <summary>
        /// Mappings are added from PrinterMappingCreate records but updated one PrinterMappingInfo
        /// at a time. That is the type QueryPrinterMapping returns, so a queried entry already has
        /// the shape the update expects.
        /// </summary>
        [EventHandler(384, Routing = EventRouting.Best)]
        IMAResult AddPrinterMapping(PrinterMappingCreate[] drivers);

        [EventHandler(386, Routing = EventRouting.Best)]
        IMAResult UpdatePrinterMapping(PrinterMappingInfo driver);
        #endregion
        #region PmSiteMgmt

        [EventHandler(17, Routing = EventRouting.Best)]
        IMAResult EnumServersForDriverForAllPlatforms(string driverName, out ImaNode[] servers);

        #endregion
        #region PmAgent

        [EventHandler(572, Routing = EventRouting.Best)]
        IMAResult ResetClientAutoCreatedPrinterByUid(ulong uid);
        #endregion
        #endregion
    }
    #endregion
}
