/*
 * Wraps IMA interop calls for offline licenses and virtual IP ranges, and turns native records
 * into XA objects collected in the TraceModel base's Items. Each native call's return code goes
 * through Handler.CheckImaError, whose result decides whether items are added or work continues.
 * The result properties pair Items with Handler.Errors. Offline licenses are listed and then
 * filtered by user name. Virtual IP ranges are listed, added from a "start-end" string, or removed
 * by matching that same formatted string against the farm's current ranges. Server names and UIDs
 * are translated in both directions along the way.
 */
using System;
using System.Linq;
using System.Globalization;
using Obrotro.XenApp.Commands;
using Obrotro.IMA.Interop;
using Obrotro.IMA;

namespace Obrotro.XenApp.Service
{
    #region LicenseModelEx
    /// <summary>
    /// Gathers offline licenses as XAOfflineLicense items; GetLicenses fills the list and
    /// GetOfflineLicenseResults reports it.
    /// </summary>
    internal class OfflineLicenseModel : TraceModel<XAOfflineLicense>
    {
        public OfflineLicenseModel(string msg)
            : base(msg)
        {
        }
       
        #region Get/Set properties
       
        /// <summary>
        /// Builds a new results object on each read from whatever Items and Handler.Errors hold at
        /// that moment, so read it after GetLicenses has run.
        /// </summary>
        public GetOfflineLicenseResults GetOfflineLicenseResults
        {
            get
            {
               return new GetOfflineLicenseResults
                {
                    Licenses = Items,
                    ErrorItems = Handler.Errors
                };
            }
        }

        #endregion
        
        /// <summary>
        /// Lists every offline license with the "*" pattern and filters by user name locally
        /// through CommandsService.FilterStrings; if the listing call fails, nothing is added.
        /// </summary>
        internal void GetLicenses(string[] userName)
        {
            RadeOfflineLicenseEventObject[] licenses;
            if (Handler.CheckImaError(ImaInterop.RadeSession.ListOfflineLicense("*", out licenses), LocalizedStrings.ErrorEnumeratingOfflineLicenses, "ListOfflineLicense"))
            {
                foreach (RadeOfflineLicenseEventObject license in licenses)
                {
                    if (CommandsService.FilterStrings(userName, new string[] { license.UserName }))
                    {
                        Add(ToXAOfflineLicense(license));
                    }
                }
            }
        }

        #region ToMethods
        static XAOfflineLicense ToXAOfflineLicense(RadeOfflineLicenseEventObject license)
        {
            // The native checkout time is in minutes, so multiplying by 60 * 1000 gives the
            // milliseconds JavaTimeToUniversalTime takes; the cast to ulong comes first, so the
            // product is computed in 64 bits. The lease is also in minutes and integer division by
            // 1440 truncates, e.g. 4320 gives 3 days and 4000 gives 2.
            XAOfflineLicense XALicense = new XAOfflineLicense()
            {
                CheckoutTime = ImaUtil.JavaTimeToUniversalTime((ulong)license.LicenseCheckoutTime * 60 * 1000, true),
                LeaseDays = (uint)license.LicenseLease / (24 * 60),
                LicenseModel = ConvertToLicenseModels(license.LicenseModel),
                UserName = license.UserName
            };
            return XALicense;
        }

        public static LicenseModels ConvertToLicenseModels(uint p)
        {

            // Native model codes map 0 to named user, 1 to concurrent user and 2 to both; any
            // other value becomes None rather than throwing.
            switch (p)
            {
                case 0:
                    {
                        return LicenseModels.Nameduser;
                    }
                case 1:
                    {
                        return LicenseModels.Concurrentuser;
                    }
                case 2:
                    {
                        return LicenseModels.Both;
                    }
                default:
                    {
                        return LicenseModels.None;
                    }
            }
        }
        #endregion
    }
    #endregion
    
    #region VirtualIPModel
    /// <summary>
    /// Gathers virtual IP ranges as XAVirtualIPRange items and also adds or removes ranges in the
    /// farm.
    /// </summary>
    internal class VirtualIPModel : TraceModel<XAVirtualIPRange>
    {
        public VirtualIPModel(string msg)
            : base(msg)
        { 
        }
       
        #region Get/Set properties
       
        public GetVirtualIPRangeResults GetVirtualIPRangeResults
        {
            get
            {
               return new GetVirtualIPRangeResults
                {
                    VirtualIPRanges = Items,
                    ErrorItems = Handler.Errors
                };
            }
        }
  
        #endregion
         
        #region Find methods
        /// <summary>
        /// Reads the farm's VIP settings but keeps only the ranges; each one is converted with its
        /// server UIDs resolved to names.
        /// </summary>
        internal void GetVirtualIPRanges()
        {
            bool dynamicEnabled;
            ImaVipRange[] ranges;

            if (Handler.CheckImaError(ImaInterop.MFSrv.GetVipSettingsInFarm(out ranges, out dynamicEnabled), LocalizedStrings.ErrorEnumeratingOfflineUsers, "GetVipSettingsInFarm"))
            { 
                AddRange(Array.ConvertAll<ImaVipRange, XAVirtualIPRange>(ranges, ToXAVirtualIPRange));
            }
        }
        #endregion

        #region Write methods
        internal void AddVirtualIPRange(XAVirtualIPRange range)
        {
            ImaVipRangeAdd vip = ToImaVipRange(range);
            // Servers is null when any server name could not be resolved to a UID, and then
            // nothing is written and no pass-through item is recorded.
            if (vip.Servers == null)
            {
                return;
            }
            ulong vipUid;
            if (Handler.CheckImaError(ImaInterop.MFSrv.AddVipRange(vip, out vipUid), LocalizedStrings.ErrorWritingVirtualIPRange, "AddVIPRange", range))
            {
                // for adding so that Errors ref will print the IPRANGE
                Handler.AddPassThruItem(range.IPRange);
            }
        }

        internal void RemoveVirtualIPRange(string[] ranges)
        {
            bool dynamicEnabled;
            ImaVipRange[] imaRanges;
            string range;

            if (!Handler.CheckImaError(ImaInterop.MFSrv.GetVipSettingsInFarm(out imaRanges, out dynamicEnabled), LocalizedStrings.ErrorEnumeratingOfflineUsers, "GetVipSettingsInFarm"))
            {
                return;
            }

            foreach (ImaVipRange imaRange in imaRanges)
            {
                range = string.Format(CultureInfo.CurrentUICulture, "{0}-{1}", MiscConverter.UintToIpString(imaRange.Start), MiscConverter.UintToIpString(imaRange.End));
                // Because && short-circuits, RemoveVipRange is called only for ranges the caller
                // asked for.
                if (ranges.Contains(range) && Handler.CheckImaError(ImaInterop.MFSrv.RemoveVipRange(imaRange.Uid), LocalizedStrings.ErrorRemovingVirtualIPRange(range), "RemoveVIPRange", range))
                {
                    // for removing so that Errors ref will print the IPRANGE
                    Handler.AddPassThruItem(range);
                }
            }
        }
        #endregion

        #region ConversionMethods
        private ImaVipRangeAdd ToImaVipRange(XAVirtualIPRange range)
        {
            // Expects the "start-end" form that ToXAVirtualIPRange produces; only the first two
            // hyphen-separated parts are used.
            string[] ips = range.IPRange.Split('-');

            return new ImaVipRangeAdd
            {
                Start = MiscConverter.StringToUintIp(ips[0]),
                End = MiscConverter.StringToUintIp(ips[1]),
                Mask = MiscConverter.StringToUintIp(range.SubnetMask),
                Servers = ToVipServers(range.Servers)
            };
        }

        /// <summary>
        /// A null server list becomes an empty array, so the range is still added with no servers,
        /// while a single unresolvable server makes the whole result null, which AddVirtualIPRange
        /// takes as the signal to stop.
        /// </summary>
        private ImaVipCount[] ToVipServers(VirtualIPRangeServer[] servers)
        {
            if (servers == null)
            {
                return new ImaVipCount[0]; 
            }

            ImaVipCount[] vipServers = new ImaVipCount[servers.Length];
            for (int i = 0; i < vipServers.Length; i++)
            {
                vipServers[i] = ToVipServer(servers[i]);
                if (vipServers[i] == null)
                {
                    return null;
                }
            }
            return vipServers;
        }

        private ImaVipCount ToVipServer(VirtualIPRangeServer server)
        {
            ImaVipCount vip = new ImaVipCount();
            vip.ServerUid = ServerConverter.GetServerUid(server.ServerName, Handler);
            // A UID of 0 marks a name that was not found, so conversion stops here.
            if (vip.ServerUid == 0)
            {
                return null;
            }
            vip.Count = (uint)server.Count;
            return vip;
        }

        private XAVirtualIPRange ToXAVirtualIPRange(ImaVipRange range)
        {
            // Each server UID costs one name lookup; a failed lookup leaves that ServerName null,
            // but the range is still returned.
            return new XAVirtualIPRange
            {
                IPRange = string.Format(CultureInfo.CurrentUICulture, "{0}-{1}", MiscConverter.UintToIpString(range.Start), MiscConverter.UintToIpString(range.End)),
                SubnetMask = MiscConverter.UintToIpString(range.Mask),
                Servers = Array.ConvertAll<ImaVipCount, VirtualIPRangeServer>(range.Servers, ToVirtualIPRangeServer)
            };
        }

        private VirtualIPRangeServer ToVirtualIPRangeServer(ImaVipCount vip)
        {
            return new VirtualIPRangeServer
            {
                ServerName = GetServerName(vip.ServerUid),
                Count = (int)vip.Count
            };
        }

        private string GetServerName(ulong uid)
        {
            string serverName;
            // On failure the handler records an error naming the UID in string form, and the
            // caller gets null.
            if (Handler.CheckImaError(ImaInterop.MFSrv.GetNameByUid(uid, out serverName), LocalizedStrings.CannotFindServerUid(ImaUtil.ToUidString(uid)), "GetNameByUid", uid))
            {
                return serverName;
            }
            return null;
        }
        #endregion
    }
    #endregion

    /// <summary>
    /// Log Event Type. Can be either:
    /// 1: Create
    /// 2: Clear
    /// </summary>
    internal enum LogEventType
    {
        /// <summary>
        /// Zero gives the enum a named default value.
        /// </summary>
        None = 0,
        Created = 1,
        Cleared = 2,
    }
}
