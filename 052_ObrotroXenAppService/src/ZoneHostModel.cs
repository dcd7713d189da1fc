/*
 * Lists the host names of a zone into the model's Items. GetZoneHosts asks the system for the
 * zone's hosts and adds them, recording a not-found error on the shared handler when the call
 * fails or returns no hosts, and GetZoneHostResults then returns the collected hosts together with
 * those errors.
 */
using System;
using System.Collections.Generic;
using Obrotro.IMA;
using Obrotro.IMA.Interop;
using Obrotro.XenApp.Commands;

namespace Obrotro.XenApp.Service
{
    internal class ZoneHostModel : TraceModel<string>
    {
        public ZoneHostModel(string msg) : base(msg) { }

        internal GetZoneHostResults GetZoneHostResults
        {
            get
            {
                GetZoneHostResults r = new GetZoneHostResults();
                r.ErrorItems = Handler.Errors;
                r.Hosts = Items;
                return r;
            }
        }

        private String[] GetHosts(string zone)
        {
            if (zone == null) throw new ArgumentNullException("zone");

            string[] retVal;
            IMAResult success = ImaInterop.ImaSystem.EnumerateZoneHosts(zone, out retVal);
            // An empty host list is treated like a failed call: a zone-not-found error is recorded
            // and null is returned.
            if (success.IsError || retVal.Length == 0)
            {
                Handler.AddError(LocalizedStrings.CannotFindZoneName(zone), "EnumerateZoneHosts",
                    success, zone);
                return null;
            }
            return retVal;
        }

        internal void GetZoneHosts(string zone)
        {
            if (zone == null) throw new ArgumentNullException("zone");

            this.AddRange(this.GetHosts(zone));
        }
    }
}
