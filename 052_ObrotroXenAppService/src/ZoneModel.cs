/*
 * Reads the IMA zone list and moves servers between zones, recording failures in the shared
 * Handler instead of throwing. GetZones enumerates zone names, asks for each zone's data collector
 * and adds the resulting XAZone items, which GetZoneResults later returns with Handler.Errors.
 * MoveServersToZones resolves each server to a host record, applies the requested ranking and
 * zone, groups the records by target zone, and for each group may validate the change before one
 * ChangeZoneForHosts call. GetZoneResults only reports what earlier calls collected, so it is read
 * after them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obrotro.IMA;
using Obrotro.IMA.Interop;
using Obrotro.XenApp.Commands;

namespace Obrotro.XenApp.Service
{
    internal class ZoneModel : TraceModel<XAZone>
    {
        public ZoneModel(string msg): base(msg)
        {
        }

        /// <summary>
        /// A new result object is built on each read, pairing the current Items with every error
        /// recorded so far.
        /// </summary>
        internal GetZoneResults GetZoneResults
        {
            get
            {
                return new GetZoneResults()
                    {
                        Zones = Items,
                        ErrorItems = Handler.Errors,
                    };
            }
        }

        internal void GetZones()
        {
            string[] imaZones;
            // When enumeration fails, the error is recorded and no zones are added.
            if (Handler.CheckImaError(ImaInterop.ImaSystem.EnumerateZones(out imaZones), LocalizedStrings.ErrorEnumeratingZones, "EnumerateZones", null))
            {
                // Each zone runs its own data collector query, so one failed query still yields a
                // zone, with a null DataCollector.
                AddRange(imaZones.Select(z => ToXAZone(z)));
            }
        }

        private XAZone ToXAZone(string zone)
        {
            return new XAZone()
            {
                ZoneName = zone,
                DataCollector = GetZoneDataCollector(zone),
            };
        }

        internal void MoveServersToZones(string[] servers, string toZone, ZoneElectionPreference? ranking, bool force)
        {
            if (servers == null) throw new ArgumentNullException("servers");
            //Create a list of HostRecords so that we can adjust the ranking / zone 
            //as specified and still have the list of unique hosts to adjust
            var hostList = new List<HostRecord>();
            foreach (var server in servers)
            {
                //the following can adjust the format of the requested server, so it has to happen first.
                string host = null;
                // IDs are converted to server names so that GetHost always receives a name.
                if (CommandsService.IsId(server))
                {
                    host = ServerConverter.GetServerName(server, Handler);
                }
                else
                {
                    host = server;
                }
                HostRecord hr = null;
                IMAResult result = IMAResult.Failure;
                // Any exception from GetHost leaves result as Failure, so CheckImaError records
                // the host as not found and the loop goes on with the next server.
                try
                {
                    result = ImaInterop.ImaSystem.GetHost(host, out hr);
                }
                catch { }
                if (Handler.CheckImaError(result, LocalizedStrings.CannotFindServerName(host), "GetHost", host))
                {
                    if (ranking.HasValue)
                    {
                        hr.MasterRanking = MiscConverter.ToByte(ranking.Value);
                    }
                    // A null toZone keeps the host's current zone, so only the ranking changes,
                    // and that host still joins a group for its own zone below.
                    if (toZone != null)
                    {
                        hr.ZoneName = toZone;
                    }
                    hostList.Add(hr);
                }
            }

            //Once we have our list of hosts / ranking / zonename, we'll group them by target zone
            //and move each group with a single call
            var zoneMoves = new Dictionary<string, List<HostRecord>>();
            foreach (var hostRecord in hostList)
            {
                List<HostRecord> moveHostList = null;
                // Records are grouped by their final ZoneName; for example, hosts A and B moving
                // to Z1 and host C staying in Z2 give two groups and two ChangeZoneForHosts calls.
                if (!zoneMoves.TryGetValue(hostRecord.ZoneName, out moveHostList))
                {
                    moveHostList = new List<HostRecord>();
                    zoneMoves.Add(hostRecord.ZoneName, moveHostList);
                }

                moveHostList.Add(hostRecord);
            }
            foreach (var zone in zoneMoves.Keys)
            {
                var moveHostList = zoneMoves[zone];
                var hostNames = moveHostList.Select(host => host.HostName).ToArray();
                // A failed validation ends the whole method, so later groups are not moved while
                // groups already moved stay moved.
                if (!force && !ValidateZoneChange(zone, hostNames, Handler))
                {
                    //we got a error, even though we didn't call CheckImaError, so just return
                    return;
                }
                var hostRankings = moveHostList.Select(host => host.MasterRanking).ToArray();
                // The error context lists every requested server, not just this group's hosts.
                if (Handler.CheckImaError(ImaInterop.ComSrv.ChangeZoneForHosts(zone, hostNames, hostRankings), LocalizedStrings.ErrorChangingZoneForServers, "ChangeZoneForHosts", servers))
                {
                    Handler.AddPassThruItems(hostNames);
                    //Workaround for a ZS bug.
                    //Enumerating servers in all zones here means that if we immediately call MFIISAdmin AddPSServerData, 
                    //it will already know about all the servers in all zones
                    ImaZoneData[] zoneData;
                    ImaInterop.Runtime.EnumerateAllServersInAllZones(out zoneData);
                }
            }
        }

        private string GetZoneDataCollector(string zone)
        {
            string dataCollector;
            if (Handler.CheckImaError(ImaInterop.Runtime.AdminToolQueryMaster(zone, out dataCollector), LocalizedStrings.ErrorGettingDataCollector(zone), "AdminToolQueryMaster", zone)) 
            {
                return dataCollector;
            }
            return null;
        }

        /// <summary>
        /// Returns true only when the warning calculation succeeds and reports no emptied zones and
        /// no zones left without a controller; each refusal adds one error to handler.
        /// </summary>
        internal static bool ValidateZoneChange(string zone, string[] hostNames, ErrorHandler handler)
        {
            string[] emptyZones = null;
            string[] noController = null;
            IMAResult result = ImaInterop.ComSrv.CalculateChangeZoneWarnings(zone, hostNames, out emptyZones, out noController);
            //only do additional checks if the call was successful
            if (!handler.CheckImaError(result, LocalizedStrings.ErrorChangingZoneForServers, "CalculateChangeZoneWarnings", hostNames))
            {
                return false;
            }
            else
            {
                // This success value is still treated as a refusal and recorded with
                // IMAResult.Failure.
                if (result.Value == 1835009)
                {
                    handler.AddError(LocalizedStrings.CannotRemoveLastServer, "CalculateChangeZoneWarnings", IMAResult.Failure, hostNames);
                    return false;
                }
                else
                {
                    // The affected zone names are joined into a single comma-separated message.
                    if (emptyZones.Length > 0)
                    {
                        handler.AddError(LocalizedStrings.ErrorEmptyZones(string.Join(", ", emptyZones)), "CalculateChangeZoneWarnings", IMAResult.Failure, hostNames);
                        return false;
                    }
                    if (noController.Length > 0)
                    {
                        handler.AddError(LocalizedStrings.ErrorNoControllerZones(string.Join(", ", noController)), "CalculateChangeZoneWarnings", IMAResult.Failure, hostNames);
                        return false;
                    }
                }
            }
            return true;
        }
    }
}
