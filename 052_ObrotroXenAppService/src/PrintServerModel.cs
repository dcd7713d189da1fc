/*
 * Wraps the IMA printer interop calls for network print servers: listing them, refreshing their
 * printer lists, and connecting or disconnecting them. Each step passes an interop result to
 * Handler.CheckImaError, which records any failure and returns whether the method should go on.
 * Servers that are found are added to Items, and names that import or remove without error go to
 * Handler's pass-through items. GetPrintServerResults bundles Items with Handler.Errors, so it
 * reflects whatever the operations above have already run.
 */
using System;
using System.Linq;
using Obrotro.XenApp.Commands;
using Obrotro.IMA;
using Obrotro.IMA.Interop;

namespace Obrotro.XenApp.Service
{
    class PrintServerModel : TraceModel<XAPrintServer>
    {
        /// <summary>
        /// Entry type passed to GetServerUid when UpdatePrinterInfo turns a server name into its
        /// uid.
        /// </summary>
        const ushort ServerEntryTypeNetPrint = 11;

        public PrintServerModel(string msg)
            : base(msg) { }

        public GetPrintServerResults GetPrintServerResults
        {
            get { return new GetPrintServerResults { Servers = Items, ErrorItems = Handler.Errors}; }
        }

        /// <summary>
        /// Enumerates the network print servers once and adds those whose name FilterStrings
        /// accepts; if the enumeration fails, the error is recorded and nothing is added.
        /// </summary>
        internal void GetServersByName(string [] serverName)
        {
            NetworkPrintServer [] servers;
            if (!Handler.CheckImaError(ImaInterop.Printer.EnumNetworkServers(out servers), LocalizedStrings.ErrorReadingPrintServers, "EnumNetworkServers"))
                return;

            foreach (NetworkPrintServer s in servers)
                if (CommandsService.FilterStrings(serverName, s.ServerName))
                    Add(ToXAPrintServer(s));

            // For a non-null, non-wildcard name list, each requested name with no case-insensitive
            // match among the collected items gets an entry-not-found error, e.g. asking for "ps9"
            // when only PS1 was found reports ps9.
            if(serverName != null && !CommandsService.IsWildcard(serverName))
                foreach (var s in serverName)
                    if (!Items.Any(server => server.ServerName.Equals(s, StringComparison.OrdinalIgnoreCase)))
                        Handler.AddError(LocalizedStrings.CannotFindServerName(s), "GetServersByName", ImaUtil.ImaResultEntryNotFound, s);
        }

        internal void UpdatePrinterInfo(string [] serverName)
        {
            // A null name list makes a single UpdatePrintersForServer call with uid 0, reported
            // under the farm-wide error message.
            if (serverName == null)
            {
                Handler.CheckImaError(ImaInterop.Printer.UpdatePrintersForServer(0), LocalizedStrings.ErrorUpdatingPrintersForFarm, "UpdatePrintersForServer");
                return;
            }

            foreach (string servername in serverName)
            {
                ulong serveruid;
                // The refresh runs only when the name resolves to a uid; an unresolved name is
                // recorded as not found and the loop moves on to the next name.
                if (Handler.CheckImaError(ImaInterop.ComSrv.GetServerUid(servername, ServerEntryTypeNetPrint, out serveruid), LocalizedStrings.CannotFindServerName(servername), "GetServerUid", servername))
                    Handler.CheckImaError(ImaInterop.Printer.UpdatePrintersForServer(serveruid), LocalizedStrings.ErrorUpdatingPrintersForServer(servername), "UpdatePrintersForServer", serveruid);
            }
        }

        internal void UpdatePrintServers(string[] serverName, ObrotroCredential credential)
        {
            // Null credential parts become an empty string or an empty byte array, so the interop
            // calls always receive non-null values.
            ImaCredential imaCred = MiscConverter.ToImaCredential(credential);
            string username = imaCred.UserName ?? string.Empty;
            byte [] password = imaCred.PasswordBytes ?? new byte[0];
            string aaName = imaCred.AAName ?? string.Empty;

            NetworkPrintServer [] servers;
            if (!Handler.CheckImaError(ImaInterop.Printer.EnumNetworkServers(out servers), LocalizedStrings.ErrorReadingPrintServers, "EnumNetworkServers"))
                return;

            foreach(string server in serverName)
            {
                // Names match ignoring case, so "ps2" selects a server listed as PS2; a name with
                // no match is handed to CheckImaError with the entry-not-found code so it is
                // recorded like any other failure.
                var sv = servers.Where(s => s.ServerName.Equals(server, StringComparison.OrdinalIgnoreCase)).FirstOrDefault();
                if (sv != null)
                    Handler.CheckImaError(ImaInterop.Printer.RefreshNetworkServer(sv.ServerUid, username, password, aaName), LocalizedStrings.ErrorUpdatingPrintersForServer(server), "UpdatePrintersForServer", server);
                else
                    Handler.CheckImaError(ImaUtil.ImaResultEntryNotFound, LocalizedStrings.ErrorUpdatingPrintersForServer(server), "UpdatePrintersForServer", server);
            }
        }

        internal void ImportPrintServers(string [] serverName, ObrotroCredential credential)
        {
            ImaCredential imaCred = MiscConverter.ToImaCredential(credential);
            string username = imaCred.UserName ?? string.Empty;
            byte [] password = imaCred.PasswordBytes ?? new byte[0];
            string aaName = imaCred.AAName ?? string.Empty;

            // The name is upper-cased with the invariant culture before connecting, while the
            // pass-through list keeps the name as the caller spelled it.
            foreach (string name in serverName)
                if (Handler.CheckImaError(ImaInterop.Printer.ConnectNetworkServer(name.ToUpperInvariant(), username, password, aaName), LocalizedStrings.ErrorImportingPrintServer(name), "ConnectNetworkServer", name))
                    Handler.AddPassThruItem(name);
        }

        /// <summary>
        /// As in ImportPrintServers, the interop call gets the upper-cased name but the caller's
        /// spelling is passed through.
        /// </summary>
        internal void RemovePrintServers(string [] serverName)
        {
            // Each removed server is passed through; failures are recorded.
            foreach (string name in serverName)
                if (Handler.CheckImaError(ImaInterop.Printer.DisconnectNetworkServerByName(name.ToUpperInvariant()), LocalizedStrings.ErrorRemovingPrintServer(name), "DisconnectNetworkServerByName", name))
                    Handler.AddPassThruItem(name);
        }

        /// <summary>
        /// Only the name and the last update time are copied; LastUpdated is converted through
        /// ImaUtil.ToDateTime.
        /// </summary>
        static XAPrintServer ToXAPrintServer(NetworkPrintServer server)
        {
            return new XAPrintServer()
                       {
                           ServerName = server.ServerName, 
                           LastUpdateTime = ImaUtil.ToDateTime(server.LastUpdated)
                       };
        }
    }
}
