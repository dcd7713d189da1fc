/*
 * Static helpers and constants with no mutable state; apart from the local-time conversions, each
 * helper's result depends only on its arguments. A 64-bit uid packs a 16-bit host id, a 16-bit
 * type id and a 32-bit id. CreateUid and the Get*FromUid methods build and split it with the Uid
 * masks, and UidStringToUInt64 and ToUidString convert it to and from a dashed hex string laid out
 * by the Uid string constants. The time helpers turn Unix seconds, Java milliseconds and FILETIME
 * values into FILETIME ticks or DateTime values; the string variants first parse a dashed hex
 * string with the uid parser. Other helpers serialize icon bytes, chain-XOR password bytes, map
 * load rule numbers to names and back, and test for a 64-bit OS.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.AccessControl;
using System.Security.Cryptography;

namespace Obrotro.IMA
{
    #region ImaUtil

    /// <summary>
    /// Every member is static; only the readonly IMAResult fields hold objects, and they are
    /// created once and shared by every caller.
    /// </summary>
    public static class ImaUtil
    {
        #region Uid

        /// <summary>
        /// Example: CreateUid(1, 9, 42) gives 0x000100090000002A, with host 1 in the top 16 bits,
        /// type 9 in the next 16 and id 42 in the low 32 bits.
        /// </summary>
        public static ulong CreateUid(uint hostid, ushort typeid, uint id)
        {
            // Each field is masked before it is shifted, so oversized input is cut off instead of
            // spilling into a neighbouring field: hostid 0x10001 is stored as 1. Masking the uint
            // host id with a ulong constant makes the arithmetic 64-bit, so the shift by 48 keeps
            // its bits.
            return ((((hostid & UidLast16BitsMask) << 48) |
                    ((typeid & UidLast16BitsMask) << 32)) | (id & UidIdMask));
        }

        /// <summary>
        /// Inverse of the type part of CreateUid: for 0x000100090000002A, masking keeps
        /// 0x0000000900000000 and the shift by 32 gives 9.
        /// </summary>
        public static ushort GetTypeFromUid(ulong uid)
        {
            return (ushort)((uid & UidTypeIdMask) >> 32);
        }

        public static uint GetIdFromUid(ulong uid)
        {
            // The low 32 bits are the id, so 0x000100090000002A gives 42.
            return ((uint)(uid & UidIdMask));
        }

        public static uint GetHostIdFromUid(ulong uid)
        {
            // The top 16 bits are the host id. CreateUid followed by the three Get methods
            // round-trips only when the inputs fit 16, 16 and 32 bits.
            return (uint)((uid & UidHostIdMask) >> 48);
        }

        #endregion

        #region Published Names

        /// <summary>
        /// A new array is built on each call, so a caller that changes its copy does not affect
        /// later callers.
        /// </summary>
        public static char[] ProtocolDelimiters { get { return new char[] { ':' }; } }

        #endregion

        #region Icons

        // PN Data Attributes
        public const uint PNDataAttributeAppIsDisabled = 1;
        /// <summary>
        /// The PNData attribute values are single bits (1, 2, 4, 8, 16, 32), so several can be
        /// OR-ed into one field; for example 2 | 8 = 10 sets both the sound and the encryption
        /// minimum flags.
        /// </summary>
        public const uint PNDataAttributeSoundTypeIsMinimum = 2;
        public const uint PNDataAttributeVideoTypeIsMinimum = 4;
        public const uint PNDataAttributeEncryptionLevelIsMinimum = 8;
        public const uint PNDataAttributeAppIsDesktop = 16;
        public const uint PNDataAttributeAppIsAnonymous = 32;

        /// <summary>
        /// The publishing values are also single bits; 268435456 is 0x10000000, bit 28, and does
        /// not overlap the 8, 16 or 32 flags.
        /// </summary>
        public const uint PublishingHideIfDisabled = 8;
        public const uint PublishingAppTypeIms = 268435456;
        public const uint PublishingAppTypePrelaunch = 32;
        public const uint PublishingSupressInstallErrors = 16;

        public const byte RadeAppCachingOptionPreLaunch = 1;
        public const byte RadeAppCachingOptionAtLaunch = 2;
        public const byte RadeAppUserNoChange = 0;
        public const byte RadeAppUserNormalUser = 1;

        public const uint MFAppAttributeMaximizeAppOnStartup = 1;
        public const uint MFAppAttributeHideAppTitleBar = 2;

        /// <summary>
        /// The window type values are not contiguous: no constant has the value 8, and the
        /// 1600x1200 type is 9.
        /// </summary>
        public const int PNDataWindowType640X480 = 1;
        public const int PNDataWindowType800X600 = 2;
        public const int PNDataWindowType1024X768 = 3;
        public const int PNDataWindowType1280X1024 = 4;
        public const int PNDataWindowTypeCustom = 5;
        public const int PNDataWindowTypePercent = 6;
        public const int PNDataWindowTypeFullScreen = 7;
        public const int PNDataWindowType1600X1200 = 9;

        /// <summary>
        /// Color depth values are single bits (1, 2, 4, 8).
        /// </summary>
        public const int PNDataWindowColor16 = 1;
        public const int PNDataWindowColor256 = 2;
        public const int PNDataWindowColor64K = 4;
        public const int PNDataWindowColor16M = 8;

        public const int PNDataSoundTypeNone = 0;
        public const int PNDataSoundTypeBasic = 1;

        public const int PNDataEncryptionLevelBasic = 1;
        public const int PNDataEncryptionLevelRC5LogOn = 2;
        public const int PNDataEncryptionLevelRC5Bits40 = 3;
        public const int PNDataEncryptionLevelRC5Bits56 = 4;
        public const int PNDataEncryptionLevelRC5Bits128 = 5;

        public const uint PNDataDesktopIntegrateNone = 0;
        public const uint PNDataDesktopIntegrateStartMenu = 1;
        public const uint PNDataDesktopIntegrateDesktop = 2;
        /// <summary>
        /// Equal to StartMenu | Desktop (1 | 2).
        /// </summary>
        public const uint PNDataDesktopIntegrateAll = 3;

        /// <summary>
        /// Converts an ImaPNIconV1 to a stream.
        /// </summary>
        /// <param name="icon">The ImaPNIconV1 object to convert to a stream.</param>
        /// <returns>The serialized ImaPNIconV1 object.</returns>
        public static byte[] ToStream(ImaPNIconV1 icon)
        {
            // Mask bytes come first and Data bytes follow. If the icon or either buffer is null,
            // the result is an empty array rather than null. No lengths are checked, so the output
            // is 640 bytes only when Mask is 128 and Data is 512 bytes.
            List<byte> ret = new List<byte>();
            if ((icon != null) && (icon.Mask != null) && (icon.Data != null))
            {
                ret.AddRange(icon.Mask);
                ret.AddRange(icon.Data);
            }
            return ret.ToArray();
        }

        /// <summary>
        /// Converts a Stream into a ImaPNIconV1 object.
        /// </summary>
        /// <param name="stream">The Stream to convert to an ImaPNIconV1 object.</param>
        /// <returns>The converted ImaPNIconV1 object.</returns>
        public static ImaPNIconV1 ToImaPNIconV1(byte[] stream)
        {
            ImaPNIconV1 ret = new ImaPNIconV1();
            // Only an array of exactly 640 bytes (128 mask plus 512 data) is split. Null or any
            // other length returns a new icon whose Mask and Data are not set here.
            if ((stream != null) && (stream.Length == (64 * 10)))
            {
                ret.Mask = new byte[128];
                // The split mirrors ToStream: bytes 0 to 127 go to Mask, and bytes 128 to 639 go
                // to Data starting at offset 128.
                Array.Copy(stream, 0, ret.Mask, 0, 128);
                ret.Data = new byte[512];
                Array.Copy(stream, 128, ret.Data, 0, 512);
            }
            return ret;
        }

        #endregion

        #region UidTools
        /// <summary>
        /// The 18 characters are 16 hex digits plus two dashes, at index 4 and index 9. This gives
        /// groups of 4, 4 and 8 digits, matching the 16-bit host, 16-bit type and 32-bit id fields,
        /// for example "0001-0009-0000002a".
        /// </summary>
        public const int UidStringLength = 18;
        public const int UidDelimiter1Postion = 4;
        public const int UidDelimiter2Position = 9;
        public const char UidDelimiter = '-';
        /// <summary>
        /// Host id is the top 16 bits, type id bits 32 to 47, and id the low 32 bits.
        /// UidLast16BitsMask trims the inputs of CreateUid to 16 bits.
        /// </summary>
        public const ulong UidHostIdMask = 0xFFFF000000000000UL;
        public const ulong UidTypeIdMask = 0xFFFF00000000UL;
        public const ulong UidIdMask = 0xFFFFFFFFUL;
        public const ulong UidLast16BitsMask = 0XFFFFUL;
        #endregion

        #region PASSWORD

        public const byte PasswordEncryptionSeed = 0x53;

        /// <summary>
        /// Null input returns null, and an empty array returns a new empty array. Otherwise the
        /// output has the same length as the input, and the input array is not modified.
        /// </summary>
        public static byte[] EncryptPassword(byte[] pwd)
        {
            if (pwd == null)
            {
                return null;
            }

            byte[] ret = new byte[pwd.Length];

            if (pwd.Length > 0)
            {
                ret[0] = (byte)(pwd[0] ^ PasswordEncryptionSeed);
                for (int i = 1; i < pwd.Length; i++)
                {
                    // Each output byte XORs the input byte with the previous output byte and the
                    // seed, so changing one input byte changes every output byte after it.
                    // Example: {0x41, 0x42} gives 0x12, then 0x42 ^ (0x12 ^ 0x53) = 0x03. The step
                    // can be undone with pwd[i] = ret[i] ^ ret[i-1] ^ seed.
                    ret[i] = (byte)(pwd[i] ^ (ret[i - 1] ^ PasswordEncryptionSeed));
                }
            }

            return ret;
        }
        #endregion

        #region STRING_DEFINTIONS
        public const ushort ImaObjectMFServer = 12;
        public const ushort ImaObjectMFApp = 9;
        public const ushort ImaObjectCommonApp = 6;
        public const ushort ImaObjectCommonAppFolder = 23;
        public const ushort ImaObjectCommonServer = 11;
        public const ushort ImaObjectCommonServerFolder = 25;
        public const ushort ImaObjectContent = 400;
        public const ushort ImaObjectRMApplication = 354;
        public const ushort ImaObjectRadeApp = 802;
        public const ushort ImaObjectMonitoringFolder = 618;
        public const ushort ImaObjectWorkerGroup = 848;
        public const ushort ImaObjectWorkerGroupFolder = 851;

        public const char DNDelimiter = '/';
        public const uint ValidDNMinimumSubstrings = 4;
        public const uint AATypePositionInDN = 1;
        public const uint AAInstancePositionInDN = 2;
        public const string NTDomTypeDescriptor = "NT";
        public const string NdsTypeDescriptor = "NDS";
        public const string UnknownTypeDescriptor = "";

        public const byte QosPriorityLevelLow = 1;
        public const byte QosPriorityLevelBelowNormal = 2;
        public const byte QosPriorityLevelNormal = 3;
        public const byte QosPriorityLevelAboveNormal = 4;
        public const byte QosPriorityLevelHigh = 5;
        public const byte QosMemoryLimitDefault = 0;

        public const uint AcctTypeUser = 0x00000001;
        public const uint AcctTypeGroup = 0x00000002;
        public const uint AcctTypeLocal = 0x00000004;
        public const uint AcctTypeGlobal = 0x00000008;
        public const uint AcctTypeUniversal = 0x00000010;
        public const uint AcctTypeDomainLocal = 0x00000020;
        public const uint AcctTypeCountry = 0x00000040;
        public const uint AcctTypeOrganization = 0x00000080;
        public const uint AcctTypeOU = 0x00000100;
        public const uint AcctTypeFolder = 0x00000200;
        public const uint AcctTypeAlias = 0x00000400;
        public const uint AcctTypeLocality = 0x00000800;
        public const uint AcctTypeActiveDirectoryOU = 0x00001000;
        public const uint AcctTypeUnidentified = 0;
        public const uint AcctTypeInvalidAccount = 0x00002000;
        /// <summary>
        /// Composite masks: StandardUsers = 0x1|0x4|0x8|0x10 = 0x1D, StandardGroups =
        /// 0x2|0x4|0x8|0x10 = 0x1E, and AnyFolder below = 0x200|0x40|0x80|0x100|0x800|0x1000 =
        /// 0x1BC0.
        /// </summary>
        public const uint AcctTypeStandardUsers = AcctTypeUser | AcctTypeLocal | AcctTypeGlobal | AcctTypeUniversal;
        public const uint AcctTypeStandardGroups = AcctTypeGroup | AcctTypeLocal | AcctTypeGlobal | AcctTypeUniversal;
        public const uint AcctTypeAnyFolder = AcctTypeFolder | AcctTypeCountry | AcctTypeOrganization
                                            | AcctTypeOU | AcctTypeLocality | AcctTypeActiveDirectoryOU;
        #endregion

        #region STRING_DECODES

        /// <summary>
        /// Converts seconds since 1970-01-01 UTC to FILETIME ticks: t32 = 0 gives
        /// 116444736000000000, and each added second adds 10,000,000 ticks.
        /// </summary>
        public static long ConvertFileTime(uint t32)
        {
            DateTime dt = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            dt = dt.AddSeconds(t32);

            // The DateTime is built with UTC kind, so ToFileTime does not shift it by the local
            // time zone.
            return dt.ToFileTime();
        }

        public const uint AppProtocolIca = 0x00000001;
        public const uint AppProtocolRade = 0x00000002;
        public const uint AppProtocolRadeIca = 0x00000004;

        public const uint PlatformWin32NT = 0x00000002;
        public const uint PlatformProcessorIntel = 0x00000000;

        public const byte DriverOSTse40 = 0x01;
        public const byte DriverOSWin2K = 0x02;
        public const byte DriverOSWin2K3 = 0x03;
        public const byte DriverOSWin2K3X64 = 0x04;
        public const byte DriverOSWin2K8 = 0x05;
        public const byte DriverOSWin2K8X64 = 0x06;

        public const byte RankingMaster = 0x01;
        public const byte RankingBackup = 0x02;
        public const byte RankingMember = 0x03;
        public const byte RankingDoNotBecomeMaster = 0x04;
        public const byte RankingWorker = 0x64;

        public const int ImaSessionStateActive = 0;
        public const int ImaSessionStateConnected = 1;
        public const int ImaSessionStateConnecting = 2;
        public const int ImaSessionStateShadowing = 3;
        public const int ImaSessionStateDisconnected = 4;
        public const int ImaSessionStateIdle = 5;
        public const int ImaSessionStateListening = 6;
        public const int ImaSessionStateResetting = 7;
        public const int ImaSessionStateDown = 8;
        public const int ImaSessionStateInit = 9;
        public const int ImaSessionStateStale = 10;

        public const byte RadeSessionTypeOnline = 0x01;
        public const byte RadeSessionStateUnknown = 0x00;
        public const byte RadeSessionStateActiveLicensed = 0x01;
        public const byte RadeSessionStateActiveUnlicensed = 0x02;
        public const byte RadeSessionStateReconnectedUnlicensed = 0x03;

        public const uint LicModelCcu = 0;
        public const uint LicModelNU = 1;
        public const uint LicModelBoth = 2;

        public const byte ImaMFServerNoCpuMgmt = 0x01;
        public const byte ImaMFServerMalooCpuMgmt = 0x02;
        public const byte ImaMFServerAlbCpuMgmt = 0x03;

        /// <summary>
        /// Returns true only for platform id 2, a version of 5.1 or later, and a processor
        /// architecture other than 0. Example: (6, 1, 2, 9) is true, (5, 0, 2, 9) is false, and (6,
        /// 1, 2, 0) is false.
        /// </summary>
        public static bool Is64BitOS(uint majorVersion, uint minorVersion, uint platformId, ushort processorArchitecture)
        {
            if (platformId != PlatformWin32NT)
            {
                return false;
            }

            // Major 5 with minor 0 is excluded. Major 5 with any other minor, or any major above
            // 5, passes on to the architecture test.
            if (((majorVersion == 5) && (minorVersion != 0)) || (majorVersion > 5))
            {
                // Any architecture value other than PlatformProcessorIntel counts as 64-bit.
                if (processorArchitecture != PlatformProcessorIntel)
                {
                    return true;
                }
            }
            return false;
        }
        #endregion STRING_DECODES

        #region Notification

        /// <summary>
        /// Wait mask values are single bits, so a mask of 1 | 4 = 5 covers log-on and disconnect.
        /// </summary>
        public const int ImaWaitmaskSessionLogOn = 0x00000001;
        public const int ImaWaitmaskSessionLogOff = 0x00000002;
        public const int ImaWaitmaskSessionDisconnect = 0x00000004;
        public const int ImaWaitmaskSessionThresholdReached = 0x00000008;

        #endregion

        #region RuleLoadManagement

        public const ushort LoadChangeAddRule = 1;
        public const ushort LoadChangeModifyRule = 2;
        public const ushort LoadChangeDeleteRule = 3;

        /// <summary>
        /// Rule numbers run from 0 to 14 with no constant for 12. Each number has a matching name
        /// constant, which GetRuleName and GetRuleType use to map one to the other.
        /// </summary>
        public const ushort LoadRuleUnknown = 0;
        public const string LoadRuleUnknownName = "Invalid";
        public const ushort LoadRuleCpuUtil = 1;
        public const string LoadRuleCpuUtilName = "CPUUtil";
        public const ushort LoadRuleContextSwitches = 2;
        public const string LoadRuleContextSwitchesName = "ContextSwitches";
        public const ushort LoadRuleMemoryUsage = 3;
        public const string LoadRuleMemoryUsageName = "MemoryUsage";
        public const ushort LoadRulePageFaults = 4;
        public const string LoadRulePageFaultsName = "PageFaults";
        public const ushort LoadRuleScheduling = 5;
        public const string LoadRuleSchedulingName = "Scheduling";
        public const ushort LoadRulePageSwap = 6;
        public const string LoadRulePageSwapName = "PageSwap";
        public const ushort LoadRuleDiskIO = 7;
        public const string LoadRuleDiskIOName = "DiskIO";
        public const ushort LoadRuleDiskOps = 8;
        public const string LoadRuleDiskOpsName = "DiskOps";
        public const ushort LoadRuleSubnet = 9;
        public const string LoadRuleSubnetName = "Subnet";
        public const ushort LoadRuleAppUsers = 10;
        public const string LoadRuleAppUsersName = "AppUsers";
        public const ushort LoadRuleNumberOfUsers = 11;
        public const string LoadRuleNumberOfUsersName = "NumUsers";
        public const ushort LoadRuleLoadThrottling = 13;
        public const string LoadRuleLoadThrottlingName = "LoadThrottling";
        public const ushort LoadRuleFixedLoad = 14;
        public const string LoadRuleFixedLoadName = "FixedLoad";

        /// <summary>
        /// Example: GetRuleName(7) returns "DiskIO". Numbers with no rule, such as 12 or 15, return
        /// an empty string, not the "Invalid" name that 0 maps to.
        /// </summary>
        public static string GetRuleName(ushort p)
        {
            switch (p)
            {
                case LoadRuleUnknown:
                    return LoadRuleUnknownName;
                case LoadRuleCpuUtil:
                    return LoadRuleCpuUtilName;
                case LoadRuleContextSwitches:
                    return LoadRuleContextSwitchesName;
                case LoadRuleMemoryUsage:
                    return LoadRuleMemoryUsageName;
                case LoadRulePageFaults:
                    return LoadRulePageFaultsName;
                case LoadRuleScheduling:
                    return LoadRuleSchedulingName;
                case LoadRulePageSwap:
                    return LoadRulePageSwapName;
                case LoadRuleDiskIO:
                    return LoadRuleDiskIOName;
                case LoadRuleDiskOps:
                    return LoadRuleDiskOpsName;
                case LoadRuleSubnet:
                    return LoadRuleSubnetName;
                case LoadRuleAppUsers:
                    return LoadRuleAppUsersName;
                case LoadRuleNumberOfUsers:
                    return LoadRuleNumberOfUsersName;
                case LoadRuleLoadThrottling:
                    return LoadRuleLoadThrottlingName;
                case LoadRuleFixedLoad:
                    return LoadRuleFixedLoadName;
                default:
                    return String.Empty;
            }
        }

        /// <summary>
        /// Matching is exact and case-sensitive, so "diskio" and null both fall to the default and
        /// return 0. GetRuleName(0) then gives "Invalid", so an unknown name and "Invalid" cannot
        /// be told apart after conversion.
        /// </summary>
        public static ushort GetRuleType(string p)
        {
            switch (p)
            {
                case LoadRuleUnknownName:
                    return LoadRuleUnknown;
                case LoadRuleCpuUtilName:
                    return LoadRuleCpuUtil;
                case LoadRuleContextSwitchesName:
                    return LoadRuleContextSwitches;
                case LoadRuleMemoryUsageName:
                    return LoadRuleMemoryUsage;
                case LoadRulePageFaultsName:
                    return LoadRulePageFaults;
                case LoadRuleSchedulingName:
                    return LoadRuleScheduling;
                case LoadRulePageSwapName:
                    return LoadRulePageSwap;
                case LoadRuleDiskIOName:
                    return LoadRuleDiskIO;
                case LoadRuleDiskOpsName:
                    return LoadRuleDiskOps;
                case LoadRuleSubnetName:
                    return LoadRuleSubnet;
                case LoadRuleAppUsersName:
                    return LoadRuleAppUsers;
                case LoadRuleNumberOfUsersName:
                    return LoadRuleNumberOfUsers;
                case LoadRuleLoadThrottlingName:
                    return LoadRuleLoadThrottling;
                case LoadRuleFixedLoadName:
                    return LoadRuleFixedLoad;
                default:
                    return LoadRuleUnknown;
            }
        }

        public const uint IncludeSubnets = 1;
        public const uint ExcludeSubnets = 2;

        #endregion

        #region Load Evaluators
        public const string MFDefaultLoadEvaluator = "MFDefaultLE";
        public const string MFDefaultDescription = "_DEFLEDESC_";
        public const string AdvDefaultLoadEvaluator = "LMSDefaultLE";
        public const string AdvDefaultDescription = "_ADVLEDESC_";
        #endregion

        #region LoadSimulation
        public const ushort LoadRequestNumberDefault = 1;

        public const ushort LoadRequestScopeOneEval = 1;
        public const ushort LoadRequestScopeOneEvalWithRules = 2;
        public const ushort LoadRequestScopeOneServer = 3;
        public const ushort LoadRequestScopeOneServerGroup = 4;

        public const ushort LoadRequestTypeTotalOnly = 0;
        public const ushort LoadRequestTypeTotalDetailed = 1;
        #endregion

        #region Schedule
        public const int ScheduleMaxIntervals = 48;
        #endregion Schedule

        #region Administrator
        public const uint AdminTypeNoPrivilege = 0;
        public const uint AdminTypeReadOnlyPrivilege = 1;
        /// <summary>
        /// Read-write is 1 | 2 = 3, so it also carries the read-only bit; a test of (x &amp;
        /// AdminTypeReadOnlyPrivilege) is true for both.
        /// </summary>
        public const uint AdminTypeReadWritePrivilege = 1 | 2;
        public const uint AdminTypeCustomPrivilege = 16;

        /// <summary>
        /// The capability numbers are grouped by tens but are not contiguous, and the list is not
        /// in numeric order: 89 sits among the 10s.
        /// </summary>
        public const int AdminCapPublishedApplicationManagement = 10;
        public const int AdminCapViewApplications = 11;
        public const int AdminCapEditApplications = 12;
        public const int AdminCapTerminateProcessapplication = 89;
        public const int AdminCapAppServerManagement = 13;
        public const int AdminCapAssignApplications = 14;
        public const int AdminCapAdminUserManagement = 20;
        public const int AdminCapViewUserManagement = 21;
        public const int AdminCapEditUserManagement = 22;
        public const int AdminCapAllowCmcLogOn = 23;
        public const int AdminCapAllowWILogOn = 24;
        public const int AdminCapPrinterManagement = 30;
        public const int AdminCapViewPrinterManagement = 31;
        public const int AdminCapPrintDriverReplication = 32;
        public const int AdminCapEditDrivers = 33;
        public const int AdminCapEditPrinters = 34;
        public const int AdminCapOtherPrinterSettings = 35;
        public const int AdminCapLoadMangement = 40;
        public const int AdminCapViewLoadEvaluators = 41;
        public const int AdminCapEditLoadEvaluators = 42;
        public const int AdminCapAssignLoadEvaluators = 43;
        public const int AdminCapLicenseManagement = 50;
        public const int AdminCapViewLicenseMangement = 51;
        public const int AdminCapAssignLicense = 52;
        public const int AdminCapEditLicense = 53;
        public const int AdminCapFarmManagement = 60;
        public const int AdminCapViewFarmManagement = 61;
        public const int AdminCapInteroperabilityManagement = 62;
        public const int AdminCapZoneManagement = 63;
        public const int AdminCapOtherFarmManagement = 64;
        public const int AdminCapEditConfigurationLogging = 65;
        public const int AdminCapSessionManagement = 70;
        public const int AdminCapViewSessionManagement = 71;
        public const int AdminCapConnectSession = 72;
        public const int AdminCapSendMessage = 73;
        public const int AdminCapLogOffUser = 74;
        public const int AdminCapDisconnectUser = 75;
        public const int AdminCapResetSession = 76;
        public const int AdminCapServerManagement = 80;
        public const int AdminCapViewServerInfo = 81;
        public const int AdminCapEditSnmp = 82;
        public const int AdminCapEditOtherSettings = 83;
        public const int AdminCapRemoveServer = 84;
        public const int AdminCapAddServer = 85;
        public const int AdminCapTerminateProcess = 86;
        public const int AdminCapLicenseServerManagement = 87;
        public const int AdminCapInstallationManagement = 90;
        public const int AdminCapViewInstallationManagement = 91;
        public const int AdminCapEditConfigurations = 92;
        public const int AdminCapIMServerManagement = 93;
        public const int AdminCapInstallUninstallPackages = 94;
        public const int AdminCapResourceManagement = 100;
        public const int AdminCapViewResourceManagement = 101;
        public const int AdminCapEditResourceManagement = 102;
        public const int AdminCapCurrentAndSummaryReports = 103;
        public const int AdminCapBillingReports = 104;
        public const int AdminCapReceiveSummarydbAlerts = 105;
        public const int AdminCapRMApplicationManagement = 106;
        public const int AdminCapViewRMApplications = 107;
        public const int AdminCapEditRMApplications = 108;
        public const int AdminCapReceiveAppAlerts = 109;
        public const int AdminCapUserPolicies = 110;
        public const int AdminCapViewUserPolicies = 111;
        public const int AdminCapEditUserPolicies = 112;
        public const int AdminCapSuiteMonitoringAndAlertingParent = 115;
        public const int AdminCapViewKnowledgebaseConfig = 116;
        public const int AdminCapEditKnowledgebaseConfig = 117;
        public const int AdminCapViewAlertConfig = 118;
        public const int AdminCapEditAlertConfig = 119;
        public const int AdminCapRMServerManagement = 120;
        public const int AdminCapAssignRMApplications = 121;
        public const int AdminCapReceiveRMAlerts = 122;
        public const int AdminCapViewRMMetricsFromServers = 123;
        public const int AdminCapEditRMMetricsOfServers = 124;
        public const int AdminCapViewMonitoringProfiles = 125;
        public const int AdminCapEditMonitoringProfiles = 126;
        public const int AdminCapAssignMonitoringProfileToServers = 127;
        public const int AdminCapAieManagement = 130;
        public const int AdminCapViewAie = 131;
        public const int AdminCapEditAie = 132;
        public const int AdminCapViewWorkerGroups = 140;
        public const int AssignAppsToWorkerGroups = 141;
        #endregion

        #region SERVICE_CONFIGS
        public const int ImaMaxPermissions = 1024;

        #endregion

        #region Product Information
        public const uint AccessGatewayAllowAny = 0;
        public const uint AccessGatewayNoCondition = 1;
        public const uint AccessGatewayAnyCondition = 2;
        public const uint AccessGatewayOnlyCondition = 4;
        public const uint AccessGatewayUnspecified = 8;
        /// <summary>
        /// Equal to NoCondition | AnyCondition (1 | 2).
        /// </summary>
        public const uint AccessGatewayDefault = 3;


        /// <summary>
        /// The user Policy type in the context of either autocreate or policies.
        /// </summary>
        public const int PolicyTypeUser = 1;

        /// <summary>
        /// Printer Properties autocreate flags.
        /// </summary>
        public const int AutocreateDefaultPrinterOnly = 1;
        public const int AutocreateSkipNetworkPrinters = 2;
        public const int AutocreateDisabled = 4;
        public const int AutocreateOverrideListener = 128;

        public const uint PrinterDownloaded = 0x00000001;
        public const byte NetworkPrinterType = 0x4;
        public const ushort ReplicateAlwaysOverwrite = 1;
        public const ushort ReplicateAutoReplicate = 2;
        #endregion

        #region Value types
        /// <summary>
        /// Created once during type initialization and shared by every caller.
        /// </summary>
        public static readonly IMAResult ImaResultMoreItems = new IMAResult(true, 19, 1);
        public static readonly IMAResult ImaResultNodeNotFound = new IMAResult(true, 22, 1);
        public static readonly IMAResult ImaResultEntryNotFound = new IMAResult(true, 50, 7);
        public static readonly IMAResult ImaResultOperationIncomplete = new IMAResult(false, 50, 1);
        public static readonly IMAResult ImaResultInvalidMessage = new IMAResult(true, 0, 10);
        #endregion

        #region ImaMFLogonStatus

        private const byte LogonModeEnable = 0x00;
        private const byte LogonModeDrainUntilRestart = 0x01;
        private const byte LogonModeDrain = 0x02;
        private const byte LogonModeDisable = 0x03;

        #endregion

        #region ImaMFPcmMode

        private const byte PcmModeNormal = 0x00;
        private const byte PcmModeDrainUntilRestart = 0x01;
        private const byte PcmModeDrain = 0x02;

        #endregion ImaMFPcmMode

        #region Image Acceleration


        public const int ImageAccelerationNone = 0;
        public const int ImageAccelerationAutomatic = 1;
        public const int ImageAccelerationUltrahigh = 2;
        public const int ImageAccelerationVeryHigh = 3;
        public const int ImageAccelerationHigh = 4;
        public const int ImageAccelerationMedium = 5;
        public const int ImageAccelerationLow = 6;
        public const int ImageAccelerationUndefined = 7;

        #endregion

        // IMA external error codes.
        public static readonly IMAResult
            ImaResultInvalidLicenseServer = new IMAResult(true, 0, 114),
            ImaResultIncompatibleLicenseServer = new IMAResult(true, 0, 115);

        // Utility functions for conversion from JavaTime to DateTime
        public static long JavaTimeToBaseTime(ulong time)
        {
            // Convert Java Time milliseconds to .NET ticks (100ns units since epoch Jan-1-1601),
            // and convert the epoch from Jan-1-1970 to Jan-1-1601.
            // The ticks will not overflow because the maximum Java time milliseconds fits into 50 bits,
            // and 50 bits in ticks gives roughly 4000 years following Jan-1-1601.

            long ticks = (long)time;
            // One millisecond is 10,000 ticks of 100 ns.
            ticks = ticks * 10000;  // convert milliseconds to ticks
            // Example: time = 1000 gives 10,000,000 + 116444736000000000 = 116444736010000000, one
            // second after 1970 in FILETIME ticks.
            ticks = ticks + 116444736000000000;  // convert java 1970 epoch to 1601 epoch

            return ticks;
        }

        public static DateTime? JavaTimeToUniversalTime(ulong time)
        {
            // Passes false, so the result stays in UTC.
            return JavaTimeToUniversalTime(time, false);
        }

        public static DateTime? JavaTimeToUniversalTime(ulong time, bool convertTolocalTime)
        {
            // A time of 0 returns null instead of 1970-01-01, so callers can treat 0 as "no
            // timestamp".
            if (time == 0)
            {
                return null;
            }

            long ticks = JavaTimeToBaseTime(time);

            if (ticks == 0)
            {
                return null;
            }

            // FromFileTimeUtc reads the ticks as UTC. ToLocalTime uses the time zone of the
            // machine, so the local result varies between hosts.
            DateTime result = DateTime.FromFileTimeUtc(ticks);
            return convertTolocalTime ? result.ToLocalTime() : result;
        }

        public static DateTime? JavaTimeToLocalTime(ulong time)
        {
            // There is no zero check here, so time 0 gives 1970-01-01 00:00 UTC shown in local
            // time, and the nullable result is never null.
            long ticks = JavaTimeToBaseTime(time);
            return DateTime.FromFileTimeUtc(ticks).ToLocalTime();
        }

        public static DateTime? StringOfJavaTimeToUniversalTime(string str)
        {
            // The string must use the dashed 18-character uid layout. Any string that
            // UidStringToUInt64 rejects becomes 0, which then returns null.
            return JavaTimeToUniversalTime(UidStringToUInt64(str));
        }

        public static DateTime? StringOfJavaTimeToUniversalTime(string str, bool local)
        {
            return JavaTimeToUniversalTime(UidStringToUInt64(str), local);
        }

        // Utility functions for conversion from FILETIME (UTC Long) to DateTime
        public static DateTime ToDateTime(ulong t)
        {
            // The ulong is cast to long, so values above long.MaxValue become negative, and
            // FromFileTimeUtc throws ArgumentOutOfRangeException for those. Example:
            // 116444736000000000 gives 1970-01-01 00:00 UTC in local time.
            return DateTime.FromFileTimeUtc((long)t).ToLocalTime();
        }

        // Utility function for converting uid str to its integer equivalent
        public static string CollapseUidString(string str)
        {
            // Remove dashes (16 chars total).

            return str.Substring(0, 4) + str.Substring(5, 4) + str.Substring(10);
        }

        public static ulong UidStringToUInt64(string str)
        {
            // Null, empty, wrong length or misplaced dashes return 0. A valid "0000-0000-00000000"
            // also returns 0, so callers cannot tell it from a rejected string.
            if (string.IsNullOrEmpty(str))
            {
                return 0;
            }

            if (str.Length != ImaUtil.UidStringLength)
            {
                return 0;
            }

            if ((str[ImaUtil.UidDelimiter1Postion] != ImaUtil.UidDelimiter)
                || (str[ImaUtil.UidDelimiter2Position] != ImaUtil.UidDelimiter))
            {
                return 0;
            }

            // The dash checks above guarantee CollapseUidString gets 18 characters, so its
            // Substring calls cannot run past the end. Example: "0001-0009-0000002a" becomes
            // "000100090000002a".
            string uidCollapsed = CollapseUidString(str);
            ulong nodeId;
            // The digits are parsed as hex with the invariant culture, so upper and lower case are
            // both accepted. Any non-hex character makes TryParse fail and returns 0.
            if (ulong.TryParse(uidCollapsed, System.Globalization.NumberStyles.HexNumber,
                    System.Globalization.CultureInfo.InvariantCulture, out nodeId))
            {
                return (nodeId);
            }

            return 0;
        }

        public static string ToUidString(ulong uid)
        {
            // Writes zero-padded lowercase hex in groups of 4, 4 and 8, so 0x000100090000002A
            // becomes "0001-0009-0000002a". UidStringToUInt64 reads that string back to the same
            // value.
            return String.Format(
                System.Globalization.CultureInfo.InvariantCulture,
                "{0:x4}-{1:x4}-{2:x8}",
                GetHostIdFromUid(uid), GetTypeFromUid(uid), GetIdFromUid(uid));
        }
    }

    #endregion
}
