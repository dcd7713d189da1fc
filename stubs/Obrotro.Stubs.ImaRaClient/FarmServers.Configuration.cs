// Stand-in for the farm-wide settings of the XenApp farm behind the native remote access client:
// the farm settings of the server subsystem (IMFSrv: connection limits, memory and CPU
// optimisation, session reliability, display, keep-alive, licence server, virtual IP ranges and
// the other settings that Get/Set-XAFarmConfiguration read and write) and of the common server
// subsystem (IComSrv: configuration logging, the licence server check, restart schedules,
// enhanced icons), held in memory. Server-level values live in the server's own data. The calls
// are declared as the product's IMFSrv (044) and IComSrv (042) declare them.
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Obrotro.IMA;
using Obrotro.IMA.Framework;

namespace Obrotro.Stubs.ImaRaClient
{
    internal partial interface IFarmServers
    {
        [EventHandler(597, Routing = EventRouting.Best)]
        IMAResult GetWebAccessSettings(bool readFromLhc, out bool requireTicket, out bool requireMalibu);

        [EventHandler(596, Routing = EventRouting.Best)]
        IMAResult SetWebAccessSettings(bool requireTicket, bool requireMalibu);

        [EventHandler(178, Routing = EventRouting.Best)]
        IMAResult GetMaxUserSessionLimit(bool readFromLhc, out int userSessionLimit, out bool loggingEnabled, out bool adminCheck);

        [EventHandler(180, Routing = EventRouting.Best)]
        IMAResult SetMaxUserSessionLimit(int userSessionLimit, bool loggingEnabled, bool adminCheck);

        [EventHandler(576, Routing = EventRouting.Best)]
        IMAResult GetFarmMemoryOptSetting(bool readFromLhc, out bool enabled);

        [EventHandler(577, Routing = EventRouting.Best)]
        IMAResult SetFarmMemoryOptSetting(bool enabled);

        [EventHandler(580, Routing = EventRouting.Best)]
        IMAResult GetMemoryOptExclusionList(bool readFromLhc, out string[] files);

        [EventHandler(581, Routing = EventRouting.Best)]
        IMAResult SetMemoryOptExclusionList(string[] files);

        [EventHandler(582, Routing = EventRouting.Best)]
        IMAResult GetMemoryOptSchedule(bool readFromLhc, out byte startHour, out byte startMinute, out byte taskType, out byte taskData);

        [EventHandler(583, Routing = EventRouting.Best)]
        IMAResult SetMemoryOptSchedule(byte startHour, byte startMinute, byte taskType, byte taskData);

        [EventHandler(584, Routing = EventRouting.Best)]
        IMAResult GetMemoryOptUserContext(bool readFromLhc, out bool useLocalSystem, out string userName);

        [EventHandler(585, Routing = EventRouting.Best)]
        IMAResult SetMemoryOptUserContext(bool useLocalSystem, string userName, IList<byte> pwd);

        [EventHandler(787, Routing = EventRouting.Best)]
        IMAResult GetCpuMgmtFarmLevel(bool readFromLhc, out byte level);

        [EventHandler(788, Routing = EventRouting.Best)]
        IMAResult SetCpuMgmtFarmLevel(byte level);

        [EventHandler(769, Routing = EventRouting.Best)]
        IMAResult GetDnsAddressResolutionMode2(bool readFromLhc, out bool mode);

        [EventHandler(174, Routing = EventRouting.Best)]
        IMAResult SetDnsAddressResolutionMode(bool mode);

        [EventHandler(206, Routing = EventRouting.Best)]
        IMAResult GetPreferredNdsTree(bool readFromPS, out string tree);

        [EventHandler(204, Routing = EventRouting.Best)]
        IMAResult SetPreferredNdsTree(string tree);

        [EventHandler(770, Routing = EventRouting.Best)]
        IMAResult GetShadowPolicyMergeSetting2(bool readFromLhc, out bool mode);

        [EventHandler(612, Routing = EventRouting.Best)]
        IMAResult SetShadowPolicyMergeSetting(bool mode);

        [EventHandler(771, Routing = EventRouting.Best)]
        IMAResult GetCgpConfig2(bool readFromLhc, out bool enabled, out ushort port, out uint timeout);

        [EventHandler(539, Routing = EventRouting.Best)]
        IMAResult SetCgpConfig(bool enabled, ushort port, uint timeout);

        [EventHandler(640, Routing = EventRouting.Best)]
        IMAResult GetLogRadeAppEvents(bool readFromLhc, out bool enabled);

        [EventHandler(637, Routing = EventRouting.Best)]
        IMAResult SetLogRadeAppEvents(bool enabled);

        [EventHandler(641, Routing = EventRouting.Best)]
        IMAResult GetTrustRadeClient(bool readFromLhc, out bool enabled);

        [EventHandler(638, Routing = EventRouting.Best)]
        IMAResult SetTrustRadeClient(bool enabled);

        [EventHandler(556, Routing = EventRouting.Best)]
        IMAResult GetVipSettingsInFarm(out ImaVipRange[] ranges, out bool logging);

        [EventHandler(560, Routing = EventRouting.Best)]
        IMAResult SetVipLoggingInFarm(bool logging);

        [EventHandler(563, Routing = EventRouting.Best)]
        IMAResult GetVipProcessesInFarm(out string[] vipProcs, out string[] lbkProcs);

        [EventHandler(564, Routing = EventRouting.Best)]
        IMAResult SetVipProcessesInFarm(string[] vipProcs, string[] lbkProcs);

        [EventHandler(562, Routing = EventRouting.Best)]
        IMAResult SetVLoopbackServersInFarm(IList<ulong> uids);

        [EventHandler(557, Routing = EventRouting.Best)]
        IMAResult AddVipRange(ImaVipRangeAdd vip, out ulong uid);

        [EventHandler(558, Routing = EventRouting.Best)]
        IMAResult RemoveVipRange(ulong uid);

        [EventHandler(167, Routing = EventRouting.Best)]
        IMAResult GetAutoReconnectInfo(string server, out bool inherit, out bool enabled, out bool logging, out uint limit);

        [EventHandler(169, Routing = EventRouting.Best)]
        IMAResult SetAutoReconnectInfo(string server, bool inherit, bool enabled, bool logging, uint limit);

        [EventHandler(132, Routing = EventRouting.Best)]
        IMAResult GetThinwireInformation(bool isFarm, out bool inherit, out bool discard, out bool alternate, out bool legacy, out bool notify, out bool resolution, out uint limit);

        [EventHandler(134, Routing = EventRouting.Best)]
        IMAResult SetThinwireInformation(bool isFarm, bool inherit, bool discard, bool alternate, bool legacy, bool notify, bool resolution, uint limit);

        [EventHandler(232, Routing = EventRouting.Best)]
        IMAResult GetIcaKeepAliveInfo(string server, out bool inherit, out bool enabled, out uint limit);

        [EventHandler(234, Routing = EventRouting.Best)]
        IMAResult SetIcaKeepAliveInfo(string server, bool inherit, bool enabled, uint limit);

        [EventHandler(514, Routing = EventRouting.Best)]
        IMAResult GetLSSettings(bool isFarm, bool readFromLhc, out bool inherit, out string hostName, out uint port);

        [EventHandler(516, Routing = EventRouting.Best)]
        IMAResult SetLSSettings(bool isFarm, string hostName, uint port, bool inherit);

        [EventHandler(226, Routing = EventRouting.Best)]
        IMAResult GetFtaEnabled(bool isFarm, out bool inherit, out bool enabled);

        [EventHandler(224, Routing = EventRouting.Best)]
        IMAResult SetFtaEnabled(bool isFarm, bool inherit, bool enabled);

        [EventHandler(194, Routing = EventRouting.Best)]
        IMAResult GetConnectToConsoleSetting(string server, out bool inherit, out bool serverEnabled, out bool farmEnabled);

        [EventHandler(195, Routing = EventRouting.Best)]
        IMAResult SetConnectToConsoleSetting(string server, bool inherit, bool enabled);

        [EventHandler(158, Routing = EventRouting.Best)]
        IMAResult GetSnmpInformation(bool isFarm, out bool inherit, out bool enabled, out int limit, out uint traps);

        [EventHandler(156, Routing = EventRouting.Best)]
        IMAResult SetSnmpInformation(bool isFarm, bool inherit, bool enabled, int limit, uint traps);

        [EventHandler(240, Routing = EventRouting.Best)]
        IMAResult GetSpeedBrowseInfo(string server, out bool inherit, out bool enabled, out bool compress, out byte level, out bool smart, out bool flash);

        [EventHandler(242, Routing = EventRouting.Best)]
        IMAResult SetSpeedBrowseInfo(string server, bool inherit, bool enabled, bool compress, byte level, bool smart, bool flash);

        [EventHandler(548, Routing = EventRouting.Best)]
        IMAResult GetSpeedFlashInfo(string server, out bool inherit, out byte enabled, out byte quality, out bool flash);

        [EventHandler(550, Routing = EventRouting.Best)]
        IMAResult SetSpeedFlashInfo(string server, bool inherit, byte enabled, byte quality, bool flash);

        [EventHandler(521, Routing = EventRouting.Best)]
        IMAResult GetRaveFarmInfo(out bool enabled, out bool defaultBuff, out uint buffSize);

        [EventHandler(522, Routing = EventRouting.Best)]
        IMAResult SetRaveFarmInfo(bool enabled, bool defaultBuff, uint buffSize);

        [EventHandler(647, Routing = EventRouting.Best)]
        IMAResult GetRadeOfflineLicensePeriod(out uint period);

        [EventHandler(648, Routing = EventRouting.Best)]
        IMAResult SetRadeOfflineLicensePeriod(uint period);
    }

    internal partial interface IFarmCommonServers
    {
        // IMA_EVENT_LOGGING_CONFIG_RETRIEVE_V1
        [EventHandler(0x007a)]
        IMAResult QueryLoggingConfiguration(out LoggingConfiguration config);

        // IMA_EVENT_LOGGING_CONFIG_STORE_V1
        [EventHandler(0x007b)]
        IMAResult StoreLoggingConfiguration(LoggingConfiguration config, out IMAResult ir, out string message);

        // IMA_EVENT_LOGGING_CLEAR_LOG_V1
        [EventHandler(0x007d)]
        IMAResult ClearLog(uint dbType, uint authMode, string user, string pwd, string conn, out IMAResult ir, out string message);

        // IMA_EVENT_VerifySmaLSSettings
        [EventHandler(0x008e, Routing = EventRouting.Best)]
        IMAResult ValidateLSSettings(string lsHostName, uint lsPortNumber);

        // IMA_EVENT_EVENT_GET_GLOBAL_REBOOT_SCHEDULE_DETAIL
        [EventHandler(0x0092, Routing = EventRouting.Best)]
        IMAResult GetGlobalRebootScheduleDetail(out bool warningMessageActive, out uint waitTimeMinutes, out uint warnIntervalMinutes,
            out bool customMessageActive, out string customMessageText, out uint disableLogOnsTimeMinutes);

        // IMA_EVENT_EVENT_SET_GLOBAL_REBOOT_SCHEDULE_DETAIL
        [EventHandler(0x0093, Routing = EventRouting.Best)]
        IMAResult SetGlobalRebootScheduleDetail(bool warningMessageActive, uint waitTimeMinutes, uint warnIntervalMinutes,
            bool customMessageActive, string customMessageText, uint disableLogOnsTimeMinutes);

        // IMA_EVENT_EVENT_GET_SERVER_REBOOT_SETTINGS
        [EventHandler(0x0097, Routing = EventRouting.Best)]
        IMAResult GetServerRebootSettings(IList<ulong> uids, out RebootSettings[] rebootSettings, out List<int> results);

        // IMA_EVENT_EVENT_SET_SERVER_REBOOT_SETTINGS
        [EventHandler(0x0098, Routing = EventRouting.Best)]
        IMAResult SetServerRebootSettings(IList<ulong> uids, RebootSettings[] rebootSettings, out List<int> results);

        // IMA_EVENT_GET_EXTENDED_ICON_SUPPORT
        [EventHandler(0x100F, Routing = EventRouting.Best)]
        IMAResult GetExtendedIconSupport(bool readLhc, out bool enableIconSupport);

        // IMA_EVENT_SET_EXTENDED_ICON_SUPPORT
        [EventHandler(0x100E, Routing = EventRouting.Best)]
        IMAResult SetExtendedIconSupport(bool enableIconSupport);
    }

    /// <summary>
    /// The farm's own settings (the farm inherits from nothing, so no inherit flag is kept).
    /// </summary>
    internal sealed class FarmSettings
    {
        public bool RequireTicket, RequireMalibu;
        public int UserSessionLimit;
        public bool LogOverLimit, EnforceAdministrators;
        public bool MemoryOptimization;
        public string[] MemoryOptExclusions = new string[0];
        public byte MemoryOptHour = 3, MemoryOptMinute, MemoryOptType = 2, MemoryOptData;
        public bool MemoryOptLocalSystem = true;
        public string MemoryOptUser = String.Empty;
        public byte CpuLevel = 1;
        public bool DnsResolution, ShadowPolicyMerge;
        public string NdsTree = String.Empty;
        public bool CgpEnabled = true;
        public ushort CgpPort = 2598;
        public uint CgpTimeout = 180;
        public bool LogStreamingEvents, TrustStreamingClient;
        public bool VipLogging;
        public string[] VipProcesses = new string[0], LoopbackProcesses = new string[0];
        public ulong[] LoopbackServers = new ulong[0];
        public bool AcrEnabled = true, AcrLogging;
        public uint AcrLimit;
        public bool DiscardImages = true, AlternateCaching, LegacyGraphics, NotifyDegradation, DegradeColorDepth;
        public uint VideoBuffer = 32768;
        public bool KeepAlive;
        public uint KeepAliveTimeout = 60;
        public string LicenseServer = "localhost";
        public uint LicensePort = 27000;
        public bool ContentRedirection = true, RemoteConsole = true;
        public bool Snmp;
        public int SnmpLimit;
        public uint SnmpTraps;
        public bool BrowserAcceleration = true, BrowserCompression = true, BrowserAdaptive = true, BrowserFlash;
        public byte BrowserLevel = 1;
        public byte FlashOption = 3, FlashQuality = 2;
        public bool FlashEnabled = true;
        public bool Multimedia = true, MultimediaDefaultBuffer = true;
        public uint MultimediaBuffer = 5;
        public uint OfflineLicensePeriod = 21;
    }

    internal sealed partial class ServerService
    {
        private readonly FarmSettings settings = new FarmSettings();
        private readonly List<ImaVipRange> vipRanges = new List<ImaVipRange>();
        private uint nextVipId;

        public IMAResult GetWebAccessSettings(bool readFromLhc, out bool requireTicket, out bool requireMalibu)
        {
            lock (this.settings)
            {
                requireTicket = this.settings.RequireTicket;
                requireMalibu = this.settings.RequireMalibu;
            }
            return IMAResult.Success;
        }

        public IMAResult SetWebAccessSettings(bool requireTicket, bool requireMalibu)
        {
            lock (this.settings)
            {
                this.settings.RequireTicket = requireTicket;
                this.settings.RequireMalibu = requireMalibu;
            }
            return IMAResult.Success;
        }

        public IMAResult GetMaxUserSessionLimit(bool readFromLhc, out int userSessionLimit, out bool loggingEnabled, out bool adminCheck)
        {
            lock (this.settings)
            {
                userSessionLimit = this.settings.UserSessionLimit;
                loggingEnabled = this.settings.LogOverLimit;
                adminCheck = this.settings.EnforceAdministrators;
            }
            return IMAResult.Success;
        }

        /// <summary>A limit of 0 means no limit; a negative one is refused.</summary>
        public IMAResult SetMaxUserSessionLimit(int userSessionLimit, bool loggingEnabled, bool adminCheck)
        {
            if (userSessionLimit < 0)
                return IMAResult.InvalidArgument;
            lock (this.settings)
            {
                this.settings.UserSessionLimit = userSessionLimit;
                this.settings.LogOverLimit = loggingEnabled;
                this.settings.EnforceAdministrators = adminCheck;
            }
            return IMAResult.Success;
        }

        public IMAResult GetFarmMemoryOptSetting(bool readFromLhc, out bool enabled)
        {
            lock (this.settings)
                enabled = this.settings.MemoryOptimization;
            return IMAResult.Success;
        }

        public IMAResult SetFarmMemoryOptSetting(bool enabled)
        {
            lock (this.settings)
                this.settings.MemoryOptimization = enabled;
            return IMAResult.Success;
        }

        public IMAResult GetMemoryOptExclusionList(bool readFromLhc, out string[] files)
        {
            lock (this.settings)
                files = this.settings.MemoryOptExclusions.ToArray();
            return IMAResult.Success;
        }

        public IMAResult SetMemoryOptExclusionList(string[] files)
        {
            lock (this.settings)
                this.settings.MemoryOptExclusions = (files ?? new string[0]).ToArray();
            return IMAResult.Success;
        }

        public IMAResult GetMemoryOptSchedule(bool readFromLhc, out byte startHour, out byte startMinute, out byte taskType, out byte taskData)
        {
            lock (this.settings)
            {
                startHour = this.settings.MemoryOptHour;
                startMinute = this.settings.MemoryOptMinute;
                taskType = this.settings.MemoryOptType;
                taskData = this.settings.MemoryOptData;
            }
            return IMAResult.Success;
        }

        /// <summary>The time must be a time of day.</summary>
        public IMAResult SetMemoryOptSchedule(byte startHour, byte startMinute, byte taskType, byte taskData)
        {
            if (startHour > 23 || startMinute > 59)
                return IMAResult.InvalidArgument;
            lock (this.settings)
            {
                this.settings.MemoryOptHour = startHour;
                this.settings.MemoryOptMinute = startMinute;
                this.settings.MemoryOptType = taskType;
                this.settings.MemoryOptData = taskData;
            }
            return IMAResult.Success;
        }

        public IMAResult GetMemoryOptUserContext(bool readFromLhc, out bool useLocalSystem, out string userName)
        {
            lock (this.settings)
            {
                useLocalSystem = this.settings.MemoryOptLocalSystem;
                userName = this.settings.MemoryOptUser;
            }
            return IMAResult.Success;
        }

        /// <summary>The password is taken but not kept: nothing here runs as that account.</summary>
        public IMAResult SetMemoryOptUserContext(bool useLocalSystem, string userName, IList<byte> pwd)
        {
            if (!useLocalSystem && String.IsNullOrEmpty(userName))
                return IMAResult.InvalidArgument;
            lock (this.settings)
            {
                this.settings.MemoryOptLocalSystem = useLocalSystem;
                this.settings.MemoryOptUser = userName ?? String.Empty;
            }
            return IMAResult.Success;
        }

        public IMAResult GetCpuMgmtFarmLevel(bool readFromLhc, out byte level)
        {
            lock (this.settings)
                level = this.settings.CpuLevel;
            return IMAResult.Success;
        }

        /// <summary>Levels 1 (none) to 3 (resource based).</summary>
        public IMAResult SetCpuMgmtFarmLevel(byte level)
        {
            if (level < 1 || level > 3)
                return IMAResult.InvalidArgument;
            lock (this.settings)
                this.settings.CpuLevel = level;
            return IMAResult.Success;
        }

        public IMAResult GetDnsAddressResolutionMode2(bool readFromLhc, out bool mode)
        {
            lock (this.settings)
                mode = this.settings.DnsResolution;
            return IMAResult.Success;
        }

        public IMAResult SetDnsAddressResolutionMode(bool mode)
        {
            lock (this.settings)
                this.settings.DnsResolution = mode;
            return IMAResult.Success;
        }

        public IMAResult GetPreferredNdsTree(bool readFromPS, out string tree)
        {
            lock (this.settings)
                tree = this.settings.NdsTree;
            return IMAResult.Success;
        }

        public IMAResult SetPreferredNdsTree(string tree)
        {
            lock (this.settings)
                this.settings.NdsTree = tree ?? String.Empty;
            return IMAResult.Success;
        }

        public IMAResult GetShadowPolicyMergeSetting2(bool readFromLhc, out bool mode)
        {
            lock (this.settings)
                mode = this.settings.ShadowPolicyMerge;
            return IMAResult.Success;
        }

        public IMAResult SetShadowPolicyMergeSetting(bool mode)
        {
            lock (this.settings)
                this.settings.ShadowPolicyMerge = mode;
            return IMAResult.Success;
        }

        public IMAResult GetCgpConfig2(bool readFromLhc, out bool enabled, out ushort port, out uint timeout)
        {
            lock (this.settings)
            {
                enabled = this.settings.CgpEnabled;
                port = this.settings.CgpPort;
                timeout = this.settings.CgpTimeout;
            }
            return IMAResult.Success;
        }

        /// <summary>Session reliability needs a port to listen on.</summary>
        public IMAResult SetCgpConfig(bool enabled, ushort port, uint timeout)
        {
            if (port == 0)
                return IMAResult.InvalidArgument;
            lock (this.settings)
            {
                this.settings.CgpEnabled = enabled;
                this.settings.CgpPort = port;
                this.settings.CgpTimeout = timeout;
            }
            return IMAResult.Success;
        }

        public IMAResult GetLogRadeAppEvents(bool readFromLhc, out bool enabled)
        {
            lock (this.settings)
                enabled = this.settings.LogStreamingEvents;
            return IMAResult.Success;
        }

        public IMAResult SetLogRadeAppEvents(bool enabled)
        {
            lock (this.settings)
                this.settings.LogStreamingEvents = enabled;
            return IMAResult.Success;
        }

        public IMAResult GetTrustRadeClient(bool readFromLhc, out bool enabled)
        {
            lock (this.settings)
                enabled = this.settings.TrustStreamingClient;
            return IMAResult.Success;
        }

        public IMAResult SetTrustRadeClient(bool enabled)
        {
            lock (this.settings)
                this.settings.TrustStreamingClient = enabled;
            return IMAResult.Success;
        }

        public IMAResult GetVipSettingsInFarm(out ImaVipRange[] ranges, out bool logging)
        {
            lock (this.settings)
            {
                ranges = VipRanges().ToArray();
                logging = this.settings.VipLogging;
            }
            return IMAResult.Success;
        }

        public IMAResult SetVipLoggingInFarm(bool logging)
        {
            lock (this.settings)
                this.settings.VipLogging = logging;
            return IMAResult.Success;
        }

        public IMAResult GetVipProcessesInFarm(out string[] vipProcs, out string[] lbkProcs)
        {
            lock (this.settings)
            {
                vipProcs = this.settings.VipProcesses.ToArray();
                lbkProcs = this.settings.LoopbackProcesses.ToArray();
            }
            return IMAResult.Success;
        }

        public IMAResult SetVipProcessesInFarm(string[] vipProcs, string[] lbkProcs)
        {
            lock (this.settings)
            {
                this.settings.VipProcesses = (vipProcs ?? new string[0]).ToArray();
                this.settings.LoopbackProcesses = (lbkProcs ?? new string[0]).ToArray();
            }
            return IMAResult.Success;
        }

        /// <summary>The list replaces the farm's loopback servers; each must be a server of the farm.</summary>
        public IMAResult SetVLoopbackServersInFarm(IList<ulong> uids)
        {
            if (uids.Any(uid => FarmUids.Host(this.farm, uid) == null))
                return IMAResult.EntryNotFound;
            lock (this.settings)
                this.settings.LoopbackServers = uids.ToArray();
            return IMAResult.Success;
        }

        /// <summary>
        /// Adds a range of addresses (start to end, both included) handed out to the sessions of
        /// the servers listed, each with its share. The range must not overlap another, the shares
        /// must fit in it and each server must be a server of the farm.
        /// </summary>
        public IMAResult AddVipRange(ImaVipRangeAdd vip, out ulong uid)
        {
            uid = 0;
            ImaVipCount[] servers = vip.Servers ?? new ImaVipCount[0];
            if (vip.Start == 0 || vip.Mask == 0 || vip.Start > vip.End)
                return IMAResult.InvalidArgument;
            if (servers.Any(s => FarmUids.Host(this.farm, s.ServerUid) == null))
                return IMAResult.EntryNotFound;
            if (servers.Sum(s => (long)s.Count) > (long)vip.End - vip.Start + 1)
                return IMAResult.InvalidArgument;
            lock (this.settings)
            {
                if (VipRanges().Any(r => vip.Start <= r.End && r.Start <= vip.End))
                    return IMAResult.InvalidArgument;
                uid = AddVip(vip.Start, vip.End, vip.Mask, servers);
            }
            return IMAResult.Success;
        }

        public IMAResult RemoveVipRange(ulong uid)
        {
            lock (this.settings)
                return VipRanges().RemoveAll(r => r.Uid == uid) > 0 ? IMAResult.Success : IMAResult.EntryNotFound;
        }

        public IMAResult GetAutoReconnectInfo(string server, out bool inherit, out bool enabled, out bool logging, out uint limit)
        {
            lock (this.settings)
            {
                inherit = false;
                enabled = this.settings.AcrEnabled;
                logging = this.settings.AcrLogging;
                limit = this.settings.AcrLimit;
            }
            return FarmScope(server);
        }

        public IMAResult SetAutoReconnectInfo(string server, bool inherit, bool enabled, bool logging, uint limit)
        {
            if (FarmScope(server).IsError)
                return FarmScope(server);
            lock (this.settings)
            {
                this.settings.AcrEnabled = enabled;
                this.settings.AcrLogging = logging;
                this.settings.AcrLimit = limit;
            }
            return IMAResult.Success;
        }

        public IMAResult GetThinwireInformation(bool isFarm, out bool inherit, out bool discard, out bool alternate, out bool legacy, out bool notify, out bool resolution, out uint limit)
        {
            lock (this.settings)
            {
                inherit = false;
                discard = this.settings.DiscardImages;
                alternate = this.settings.AlternateCaching;
                legacy = this.settings.LegacyGraphics;
                notify = this.settings.NotifyDegradation;
                resolution = this.settings.DegradeColorDepth;
                limit = this.settings.VideoBuffer;
            }
            return FarmScope(isFarm);
        }

        public IMAResult SetThinwireInformation(bool isFarm, bool inherit, bool discard, bool alternate, bool legacy, bool notify, bool resolution, uint limit)
        {
            if (FarmScope(isFarm).IsError)
                return FarmScope(isFarm);
            lock (this.settings)
            {
                this.settings.DiscardImages = discard;
                this.settings.AlternateCaching = alternate;
                this.settings.LegacyGraphics = legacy;
                this.settings.NotifyDegradation = notify;
                this.settings.DegradeColorDepth = resolution;
                this.settings.VideoBuffer = limit;
            }
            return IMAResult.Success;
        }

        public IMAResult GetIcaKeepAliveInfo(string server, out bool inherit, out bool enabled, out uint limit)
        {
            lock (this.settings)
            {
                inherit = false;
                enabled = this.settings.KeepAlive;
                limit = this.settings.KeepAliveTimeout;
            }
            return FarmScope(server);
        }

        public IMAResult SetIcaKeepAliveInfo(string server, bool inherit, bool enabled, uint limit)
        {
            if (FarmScope(server).IsError)
                return FarmScope(server);
            lock (this.settings)
            {
                this.settings.KeepAlive = enabled;
                this.settings.KeepAliveTimeout = limit;
            }
            return IMAResult.Success;
        }

        /// <summary>
        /// The farm's licence server; asked for the local server (not the farm), the server the
        /// request reached: its own setting as written to it (LicenseServerName, LicenseServerPort,
        /// UseFarmLicenseServerSetting), else the farm's, which it takes.
        /// </summary>
        public IMAResult GetLSSettings(bool isFarm, bool readFromLhc, out bool inherit, out string hostName, out uint port)
        {
            CpsServerData2 server = isFarm ? null : ToServerData(ImaFarm.ServingHost);
            if (server != null && !server.UseFarmLicenseServerSetting && !String.IsNullOrEmpty(server.LicenseServerName))
            {
                inherit = false;
                hostName = server.LicenseServerName;
                port = (uint)server.LicenseServerPort;
                return IMAResult.Success;
            }
            lock (this.settings)
            {
                inherit = !isFarm;
                hostName = this.settings.LicenseServer;
                port = this.settings.LicensePort;
            }
            return IMAResult.Success;
        }

        /// <summary>The licence server is a host name and a port, both needed.</summary>
        public IMAResult SetLSSettings(bool isFarm, string hostName, uint port, bool inherit)
        {
            if (FarmScope(isFarm).IsError)
                return FarmScope(isFarm);
            if (String.IsNullOrEmpty(hostName) || port == 0 || port > UInt16.MaxValue)
                return IMAResult.InvalidArgument;
            lock (this.settings)
            {
                this.settings.LicenseServer = hostName;
                this.settings.LicensePort = port;
            }
            return IMAResult.Success;
        }

        public IMAResult GetFtaEnabled(bool isFarm, out bool inherit, out bool enabled)
        {
            lock (this.settings)
            {
                inherit = false;
                enabled = this.settings.ContentRedirection;
            }
            return FarmScope(isFarm);
        }

        public IMAResult SetFtaEnabled(bool isFarm, bool inherit, bool enabled)
        {
            if (FarmScope(isFarm).IsError)
                return FarmScope(isFarm);
            lock (this.settings)
                this.settings.ContentRedirection = enabled;
            return IMAResult.Success;
        }

        public IMAResult GetConnectToConsoleSetting(string server, out bool inherit, out bool serverEnabled, out bool farmEnabled)
        {
            lock (this.settings)
            {
                inherit = false;
                serverEnabled = farmEnabled = this.settings.RemoteConsole;
            }
            return FarmScope(server);
        }

        public IMAResult SetConnectToConsoleSetting(string server, bool inherit, bool enabled)
        {
            if (FarmScope(server).IsError)
                return FarmScope(server);
            lock (this.settings)
                this.settings.RemoteConsole = enabled;
            return IMAResult.Success;
        }

        public IMAResult GetSnmpInformation(bool isFarm, out bool inherit, out bool enabled, out int limit, out uint traps)
        {
            lock (this.settings)
            {
                inherit = false;
                enabled = this.settings.Snmp;
                limit = this.settings.SnmpLimit;
                traps = this.settings.SnmpTraps;
            }
            return FarmScope(isFarm);
        }

        public IMAResult SetSnmpInformation(bool isFarm, bool inherit, bool enabled, int limit, uint traps)
        {
            if (FarmScope(isFarm).IsError)
                return FarmScope(isFarm);
            if (limit < 0)
                return IMAResult.InvalidArgument;
            lock (this.settings)
            {
                this.settings.Snmp = enabled;
                this.settings.SnmpLimit = limit;
                this.settings.SnmpTraps = traps;
            }
            return IMAResult.Success;
        }

        public IMAResult GetSpeedBrowseInfo(string server, out bool inherit, out bool enabled, out bool compress, out byte level, out bool smart, out bool flash)
        {
            lock (this.settings)
            {
                inherit = false;
                enabled = this.settings.BrowserAcceleration;
                compress = this.settings.BrowserCompression;
                level = this.settings.BrowserLevel;
                smart = this.settings.BrowserAdaptive;
                flash = this.settings.BrowserFlash;
            }
            return FarmScope(server);
        }

        /// <summary>Compression levels 0 (low) to 2 (high).</summary>
        public IMAResult SetSpeedBrowseInfo(string server, bool inherit, bool enabled, bool compress, byte level, bool smart, bool flash)
        {
            if (FarmScope(server).IsError)
                return FarmScope(server);
            if (level > 2)
                return IMAResult.InvalidArgument;
            lock (this.settings)
            {
                this.settings.BrowserAcceleration = enabled;
                this.settings.BrowserCompression = compress;
                this.settings.BrowserLevel = level;
                this.settings.BrowserAdaptive = smart;
                this.settings.BrowserFlash = flash;
            }
            return IMAResult.Success;
        }

        public IMAResult GetSpeedFlashInfo(string server, out bool inherit, out byte enabled, out byte quality, out bool flash)
        {
            lock (this.settings)
            {
                inherit = false;
                enabled = this.settings.FlashOption;
                quality = this.settings.FlashQuality;
                flash = this.settings.FlashEnabled;
            }
            return FarmScope(server);
        }

        public IMAResult SetSpeedFlashInfo(string server, bool inherit, byte enabled, byte quality, bool flash)
        {
            if (FarmScope(server).IsError)
                return FarmScope(server);
            lock (this.settings)
            {
                this.settings.FlashOption = enabled;
                this.settings.FlashQuality = quality;
                this.settings.FlashEnabled = flash;
            }
            return IMAResult.Success;
        }

        public IMAResult GetRaveFarmInfo(out bool enabled, out bool defaultBuff, out uint buffSize)
        {
            lock (this.settings)
            {
                enabled = this.settings.Multimedia;
                defaultBuff = this.settings.MultimediaDefaultBuffer;
                buffSize = this.settings.MultimediaBuffer;
            }
            return IMAResult.Success;
        }

        public IMAResult SetRaveFarmInfo(bool enabled, bool defaultBuff, uint buffSize)
        {
            lock (this.settings)
            {
                this.settings.Multimedia = enabled;
                this.settings.MultimediaDefaultBuffer = defaultBuff;
                this.settings.MultimediaBuffer = buffSize;
            }
            return IMAResult.Success;
        }

        public IMAResult GetRadeOfflineLicensePeriod(out uint period)
        {
            lock (this.settings)
                period = this.settings.OfflineLicensePeriod;
            return IMAResult.Success;
        }

        /// <summary>Offline licences last 1 to 365 days.</summary>
        public IMAResult SetRadeOfflineLicensePeriod(uint period)
        {
            if (period < 1 || period > 365)
                return IMAResult.InvalidArgument;
            lock (this.settings)
                this.settings.OfflineLicensePeriod = period;
            return IMAResult.Success;
        }

        /// <summary>Only the farm's own values are kept here; a server's are part of its server data.</summary>
        private static IMAResult FarmScope(string server)
        {
            return String.IsNullOrEmpty(server) ? IMAResult.Success : IMAResult.EntryNotFound;
        }

        private static IMAResult FarmScope(bool isFarm)
        {
            return isFarm ? IMAResult.Success : IMAResult.EntryNotFound;
        }

        /// <summary>The farm's ranges; it comes with two (call under the settings lock).</summary>
        private List<ImaVipRange> VipRanges()
        {
            if (this.nextVipId == 0)
            {
                uint mask = Ip(255, 255, 255, 0);
                AddVip(Ip(10, 0, 0, 10), Ip(10, 0, 0, 29), mask, new[] { Share(0, 10), Share(1, 10) });
                AddVip(Ip(10, 0, 1, 100), Ip(10, 0, 1, 149), mask, new[] { Share(2, 50) });
            }
            return this.vipRanges;
        }

        private ulong AddVip(uint start, uint end, uint mask, ImaVipCount[] servers)
        {
            ImaVipRange range = new ImaVipRange { Uid = new UID(1, (ushort)SubSystemId.MFServer, ++this.nextVipId).Value, Start = start, End = end, Mask = mask, Servers = servers };
            this.vipRanges.Add(range);
            return range.Uid;
        }

        private ImaVipCount Share(int host, uint count)
        {
            return new ImaVipCount { ServerUid = this.farm.Hosts[host].Uid, Count = count };
        }

        /// <summary>An IPv4 address as the farm keeps it, the first byte highest.</summary>
        private static uint Ip(byte a, byte b, byte c, byte d)
        {
            return (uint)a << 24 | (uint)b << 16 | (uint)c << 8 | d;
        }
    }

    internal sealed partial class CommonServerService
    {
        /// <summary>How long a connection to another machine may take.</summary>
        private static readonly TimeSpan ConnectTimeout = TimeSpan.FromSeconds(5);
        private const uint DatabaseSqlServer = 1, DatabaseOracle = 2;

        private readonly object configuration = new object();
        /// <summary>Configuration logging is not set up until an administrator names a database.</summary>
        private LoggingConfiguration logging = new LoggingConfiguration { User = String.Empty, Password = String.Empty, ConnectString = String.Empty };
        private readonly RestartSchedule restart = new RestartSchedule();
        private readonly Dictionary<uint, RebootSettings> reboots = new Dictionary<uint, RebootSettings>();
        private bool extendedIcons;

        public IMAResult QueryLoggingConfiguration(out LoggingConfiguration config)
        {
            lock (this.configuration)
                config = CopyOf(this.logging);
            return IMAResult.Success;
        }

        /// <summary>Logging can only be turned on with a database of a known type.</summary>
        public IMAResult StoreLoggingConfiguration(LoggingConfiguration config, out IMAResult ir, out string message)
        {
            bool known = config.DatabaseType == DatabaseSqlServer || config.DatabaseType == DatabaseOracle;
            ir = config.EnableLogging && !known ? IMAResult.InvalidArgument : IMAResult.Success;
            message = ir.IsError ? "Configuration logging needs a SQL Server or Oracle database." : String.Empty;
            if (ir.IsError)
                return ir;
            lock (this.configuration)
            {
                this.logging = CopyOf(config);
                this.logging.Password = config.Password ?? String.Empty;
            }
            return IMAResult.Success;
        }

        /// <summary>
        /// The log lives in the database the connection string names, on another machine, which
        /// this farm does not clear itself: the clear is reported done when that database server
        /// answers on its port, and fails otherwise.
        /// </summary>
        public IMAResult ClearLog(uint dbType, uint authMode, string user, string pwd, string conn, out IMAResult ir, out string message)
        {
            string host;
            int port;
            if ((dbType != DatabaseSqlServer && dbType != DatabaseOracle) || !DatabaseServer(dbType, conn, out host, out port))
            {
                ir = IMAResult.InvalidArgument;
                message = "Configuration logging has no database to clear.";
                return IMAResult.Success;
            }
            ir = Reachable(host, port) ? IMAResult.Success : IMAResult.DestinationUnreachable;
            message = ir.IsError ? String.Format("Cannot reach the configuration logging database server {0} on port {1}.", host, port) : String.Empty;
            return IMAResult.Success;
        }

        /// <summary>
        /// A licence server is valid when its name resolves and it answers on its port here.
        /// </summary>
        public IMAResult ValidateLSSettings(string lsHostName, uint lsPortNumber)
        {
            if (String.IsNullOrEmpty(lsHostName))
                return ImaUtil.ImaResultInvalidLicenseServer;
            try
            {
                Dns.GetHostAddresses(lsHostName);
            }
            catch (Exception e) when (e is SocketException || e is ArgumentException)
            {
                return ImaUtil.ImaResultInvalidLicenseServer;
            }
            return lsPortNumber <= UInt16.MaxValue && Reachable(lsHostName, (int)lsPortNumber) ? IMAResult.Success : IMAResult.DestinationUnreachable;
        }

        public IMAResult GetGlobalRebootScheduleDetail(out bool warningMessageActive, out uint waitTimeMinutes, out uint warnIntervalMinutes,
            out bool customMessageActive, out string customMessageText, out uint disableLogOnsTimeMinutes)
        {
            lock (this.configuration)
            {
                warningMessageActive = this.restart.Warn;
                waitTimeMinutes = this.restart.Wait;
                warnIntervalMinutes = this.restart.Interval;
                customMessageActive = this.restart.CustomMessage;
                customMessageText = this.restart.Text;
                disableLogOnsTimeMinutes = this.restart.DisableLogOns;
            }
            return IMAResult.Success;
        }

        public IMAResult SetGlobalRebootScheduleDetail(bool warningMessageActive, uint waitTimeMinutes, uint warnIntervalMinutes,
            bool customMessageActive, string customMessageText, uint disableLogOnsTimeMinutes)
        {
            lock (this.configuration)
            {
                this.restart.Warn = warningMessageActive;
                this.restart.Wait = waitTimeMinutes;
                this.restart.Interval = warnIntervalMinutes;
                this.restart.CustomMessage = customMessageActive;
                this.restart.Text = customMessageText ?? String.Empty;
                this.restart.DisableLogOns = disableLogOnsTimeMinutes;
            }
            return IMAResult.Success;
        }

        /// <summary>One record and one result per server uid, in order.</summary>
        public IMAResult GetServerRebootSettings(IList<ulong> uids, out RebootSettings[] rebootSettings, out List<int> results)
        {
            List<RebootSettings> found = new List<RebootSettings>();
            results = new List<int>();
            lock (this.configuration)
            {
                foreach (ulong uid in uids)
                {
                    FarmHost host = FarmUids.Host(this.farm, uid);
                    RebootSettings settings = host == null ? new RebootSettings { Uid = uid } : Reboot(host);
                    found.Add(new RebootSettings { Uid = uid, Supported = settings.Supported, RebootOn = settings.RebootOn, RebootFreq = settings.RebootFreq, UtcOffset = settings.UtcOffset, ImaTicks = settings.ImaTicks });
                    results.Add(host == null ? IMAResult.EntryNotFound.Value : IMAResult.Success.Value);
                }
            }
            rebootSettings = found.ToArray();
            return IMAResult.Success;
        }

        /// <summary>Restarts run every 1 to 365 days.</summary>
        public IMAResult SetServerRebootSettings(IList<ulong> uids, RebootSettings[] rebootSettings, out List<int> results)
        {
            results = new List<int>();
            if (rebootSettings == null || rebootSettings.Length != uids.Count)
                return IMAResult.InvalidArgument;
            lock (this.configuration)
            {
                for (int i = 0; i < uids.Count; i++)
                {
                    FarmHost host = FarmUids.Host(this.farm, uids[i]);
                    RebootSettings wanted = rebootSettings[i];
                    IMAResult result = host == null ? IMAResult.EntryNotFound
                        : wanted.RebootFreq < 1 || wanted.RebootFreq > 365 ? IMAResult.InvalidArgument : IMAResult.Success;
                    if (!result.IsError)
                    {
                        RebootSettings settings = Reboot(host);
                        settings.RebootOn = wanted.RebootOn;
                        settings.RebootFreq = wanted.RebootFreq;
                        settings.UtcOffset = wanted.UtcOffset;
                        settings.ImaTicks = wanted.ImaTicks;
                    }
                    results.Add(result.Value);
                }
            }
            return results.Any(r => new IMAResult(r).IsError) ? IMAResult.Failure : IMAResult.Success;
        }

        public IMAResult GetExtendedIconSupport(bool readLhc, out bool enableIconSupport)
        {
            lock (this.configuration)
                enableIconSupport = this.extendedIcons;
            return IMAResult.Success;
        }

        public IMAResult SetExtendedIconSupport(bool enableIconSupport)
        {
            lock (this.configuration)
                this.extendedIcons = enableIconSupport;
            return IMAResult.Success;
        }

        /// <summary>A server's restart settings: none scheduled until set, daily at 04:00 UTC once enabled.</summary>
        private RebootSettings Reboot(FarmHost host)
        {
            RebootSettings settings;
            if (!this.reboots.TryGetValue(host.Id, out settings))
            {
                settings = new RebootSettings { Uid = host.Uid, Supported = true, RebootFreq = 1, ImaTicks = (ulong)new DateTime(2026, 1, 1, 4, 0, 0, DateTimeKind.Utc).ToFileTimeUtc() };
                this.reboots[host.Id] = settings;
            }
            return settings;
        }

        private static LoggingConfiguration CopyOf(LoggingConfiguration config)
        {
            return new LoggingConfiguration
            {
                EnableLogging = config.EnableLogging,
                AllowChangesWhenDisconnected = config.AllowChangesWhenDisconnected,
                AskForCredentialsOnClearLog = config.AskForCredentialsOnClearLog,
                DatabaseType = config.DatabaseType,
                AuthenticationMode = config.AuthenticationMode,
                User = config.User ?? String.Empty,
                ConnectString = config.ConnectString ?? String.Empty,
            };
        }

        /// <summary>
        /// The database server of a connection string: "Server=host,port" (SQL Server, port 1433
        /// when none is given) or "Data Source=host:port/service" (Oracle, port 1521).
        /// </summary>
        private static bool DatabaseServer(uint dbType, string conn, out string host, out int port)
        {
            host = null;
            port = dbType == DatabaseOracle ? 1521 : 1433;
            DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
            try
            {
                builder.ConnectionString = conn ?? String.Empty;
            }
            catch (ArgumentException)
            {
                return false;
            }
            string[] keys = { "Server", "Data Source", "Address", "Addr", "Network Address" };
            object value = null;
            if (!keys.Any(key => builder.TryGetValue(key, out value)) || String.IsNullOrWhiteSpace(value as string))
                return false;
            string server = ((string)value).Trim();
            if (server.StartsWith("tcp:", StringComparison.OrdinalIgnoreCase))
                server = server.Substring(4);
            server = server.Split('/', '\\')[0];
            string[] parts = server.Split(dbType == DatabaseOracle ? ':' : ',');
            host = parts[0].Trim();
            return host.Length > 0 && (parts.Length == 1 || Int32.TryParse(parts[1], out port));
        }

        /// <summary>Whether a TCP connection to the host and port opens.</summary>
        internal static bool Reachable(string host, int port)
        {
            using (TcpClient client = new TcpClient())
            {
                try
                {
                    return client.ConnectAsync(host, port).Wait(ConnectTimeout) && client.Connected;
                }
                catch (Exception e) when (e is AggregateException || e is SocketException || e is ArgumentOutOfRangeException)
                {
                    return false;
                }
            }
        }

        private sealed class RestartSchedule
        {
            public bool Warn = true;
            public uint Wait = 5;
            public uint Interval = 1;
            public bool CustomMessage;
            public string Text = String.Empty;
            public uint DisableLogOns = 60;
        }
    }

    /// <summary>Servers named by UID, of the server or of the common server object type.</summary>
    internal static class FarmUids
    {
        public static FarmHost Host(ImaFarm farm, ulong uid)
        {
            UID value = new UID(uid);
            if (value.TypeId != ImaUtil.ImaObjectMFServer && value.TypeId != ImaUtil.ImaObjectCommonServer)
                return null;
            return farm.Hosts.FirstOrDefault(h => h.Id == value.Id && h.Id == value.HostId);
        }
    }
}
