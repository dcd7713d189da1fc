/*
 * Reads, creates, removes and resets client auto-created printers through the IMA printer interop,
 * converting between ClientPrinterInfo and XAClientPrinter. Every lookup first fetches the whole
 * DOS and WinCE client printer list and matches entries by client name, ignoring case. A failed
 * fetch, as judged by Handler.CheckImaError, ends the operation with nothing yielded or changed.
 * Found printers go into the inherited item list, and successful changes are reported to Handler
 * as pass-through client names.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Obrotro.IMA;
using Obrotro.IMA.Interop;
using Obrotro.XenApp.Commands;

namespace Obrotro.XenApp.Service
{
    /// <summary>
    /// Relies on the Items, Handler and AddRange members inherited from TraceModel.
    /// </summary>
    internal class ClientPrinterModel : TraceModel<XAClientPrinter>
    {
        public ClientPrinterModel(string msg) : base(msg)
        {
        }

         /// <summary>
         /// Builds a new result on every read from the current Items and Handler.Errors, so read it
         /// after the lookups have run.
         /// </summary>
         public GetClientPrinterResults GetClientPrinterResults
        {
            get
            {
                return new GetClientPrinterResults
                {
                    Printers = this.Items,
                    ErrorItems = this.Handler.Errors
                };
            }
        }

        /// <summary>
        /// A wildcard goes through the filtered full list; plain names go through exact lookup,
        /// which records an error for each name with no match.
        /// </summary>
        internal void GetPrintersByName(string[] client)
        {
            if (CommandsService.IsWildcard(client))
            {
                AddRange(GetAllPrinters(client));
            }
            else
            {
                AddRange(GetSpecificPrinters(client));
            }
        }

        /// <summary>
        /// Iterator, so the IMA fetch runs only when the result is enumerated. It yields every
        /// printer whose ClientName passes CommandsService.FilterStrings, and nothing if the fetch
        /// fails.
        /// </summary>
        internal IEnumerable<XAClientPrinter> GetAllPrinters(string[] client)
        {
            ClientPrinterInfo[] prts;

            if (Handler.CheckImaError(ImaInterop.Printer.EnumDosAndWinCEClientPrinters(out prts),
                                      LocalizedStrings.ErrorReadingPrintersForFarm, "EnumDosAndWinCEClientPrinters"))
            {
                foreach (var pr in prts)
                {
                    if (CommandsService.FilterStrings(client, pr.ClientName))
                    {
                        yield return ToXAClientPrinter(pr);
                    }
                }
            }

        }

        /// <summary>
        /// Iterator that fetches the list once, then yields at most one printer per requested name,
        /// in the order of the names.
        /// </summary>
        internal IEnumerable<XAClientPrinter> GetSpecificPrinters(string[] client)
        {
            ClientPrinterInfo[] allprt;

            if (Handler.CheckImaError(ImaInterop.Printer.EnumDosAndWinCEClientPrinters(out allprt),
                                      LocalizedStrings.ErrorReadingPrintersForFarm, "EnumDosAndWinCEClientPrinters"))
            {

                foreach (var cl in client)
                {
                    // Only the first match is taken, so a repeated name such as "PC1" then "pc1"
                    // yields the same entry twice.
                    var prt = allprt.Where(p => p.ClientName.Equals(cl,StringComparison.InvariantCultureIgnoreCase)).FirstOrDefault();
                    if (prt == null)
                    {
                        // The name is recorded as not found and the loop goes on to the next name.
                        Handler.AddError(LocalizedStrings.CannotFindPrinter(cl), "EnumDosAndWinCEClientPrinters",
                                         ImaUtil.ImaResultEntryNotFound, cl);
                    }
                    else
                    {
                        yield return ToXAClientPrinter(prt);
                    }
                }
            }

        }

        /// <summary>
        /// Only the client names of the passed objects are used; the printers are read again from
        /// IMA.
        /// </summary>
        internal void GetPrintersByObject(XAClientPrinter[] printers)
        {
            string[] client = printers.Select(p => p.ClientName).ToArray();
            AddRange(GetSpecificPrinters(client));
        }

        /// <summary>
        /// Collects the matches for all inputs, then deletes them with one IMA call; the names are
        /// reported only if that call succeeds.
        /// </summary>
        internal void RemoveClientPrinters(XAClientPrinter[] printers)
        {
            ClientPrinterInfo[] prts;

            if (!Handler.CheckImaError(ImaInterop.Printer.EnumDosAndWinCEClientPrinters(out prts),
                                       LocalizedStrings.ErrorReadingPrintersForFarm, "EnumDosAndWinCEClientPrinters"))
            {
                return;
            }

            var pl = new List<ClientPrinterInfo>();
            foreach (var p in printers)
            {
                var prt = p;
                // Ordinal comparison, unlike the invariant-culture one in GetSpecificPrinters.
                var c = prts.Where(p2 => prt.ClientName.Equals(p2.ClientName, StringComparison.OrdinalIgnoreCase)).FirstOrDefault();
                if (null != c)
                {
                    pl.Add(c);
                }
                else
                {
                    // An unmatched printer goes to CheckImaError as a not-found result and stays
                    // out of the delete list.
                    Handler.CheckImaError(ImaUtil.ImaResultEntryNotFound, LocalizedStrings.CannotFindPrinter(prt.ClientName),
                                          "DeleteClientAutoCreatedPrinters", prt.ClientName);
                }
            }

            // Single call even though multiple objects
            if (Handler.CheckImaError(ImaInterop.Printer.DeleteClientAutoCreatedPrinters(pl.Select(c => c.Uid).ToArray()),
                                        LocalizedStrings.ErrorRemovingPrinters, "DeleteClientAutoCreatedPrinters"))
            {
                Handler.AddPassThruItems(pl.Select(c => c.ClientName).ToArray());
            }
        }

        /// <summary>
        /// Sent as a one-element array; the client name is reported only on success.
        /// </summary>
        internal void CreateClientPrinter(XAClientPrinter printer)
        {
            if (Handler.CheckImaError(ImaInterop.Printer.AddClientAutoCreatedPrinters(new ClientPrinterInfo[] { ToClientPrinterInfo(printer) }),
                                      LocalizedStrings.ErrorCreatingPrinter(printer.ClientName), "AddClientAutoCreatedPrinters", printer))
            {
                Handler.AddPassThruItem(printer.ClientName);
            }
        }

        /// <summary>
        /// Each match is reset by its own IMA call and reported on its own, and the loop carries on
        /// past a failed reset.
        /// </summary>
        internal void ResetClientPrinters(XAClientPrinter[] printers)
        {
            ClientPrinterInfo[] prts;

            if (!Handler.CheckImaError(ImaInterop.Printer.EnumDosAndWinCEClientPrinters(out prts),
                                       LocalizedStrings.ErrorReadingPrintersForFarm, "EnumDosAndWinCEClientPrinters"))
            {
                return;
            }

            foreach (var p in printers)
            {
                var prt = p;
                var c = prts.Where(p2 => prt.ClientName.Equals(p2.ClientName, StringComparison.OrdinalIgnoreCase)).FirstOrDefault();

                if (null == c)
                {
                    Handler.CheckImaError(ImaUtil.ImaResultEntryNotFound, LocalizedStrings.CannotFindPrinter(prt.ClientName), 
                                          "EnumDosAndWinCEClientPrinters", prt.ClientName);
                }
                else
                {
                    if (Handler.CheckImaError(ImaInterop.Printer.ResetClientAutoCreatedPrinterByUid(c.Uid), 
                        LocalizedStrings.ErrorProcessingPrinter(prt.ClientName), "ResetClientAutoCreatedPrinterByUID"))
                    {
                        Handler.AddPassThruItem(prt.ClientName);
                    }
                }
            }

        }

        /// <summary>
        /// Downloaded is true only when Status equals 1.
        /// </summary>
        private static XAClientPrinter ToXAClientPrinter(ClientPrinterInfo printer)
        {
            return new XAClientPrinter
            {
                ClientName = printer.ClientName,
                PrinterName = printer.PrinterName,
                DriverName = printer.DriverName,
                PortName = printer.PortName,
                Downloaded = printer.Status == 1
            };
        }

        /// <summary>
        /// Status and Uid keep their defaults, so the input's Downloaded value is not carried over.
        /// </summary>
        private static ClientPrinterInfo ToClientPrinterInfo(XAClientPrinter printer)
        {
            return new ClientPrinterInfo
            {
                ClientName = printer.ClientName,
                PrinterName = printer.PrinterName,
                DriverName = printer.DriverName,
                PortName = printer.PortName
            };
        }
    }
}
