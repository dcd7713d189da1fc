namespace Obrotro.XenApp.Service
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Security;
    using Obrotro.IMA;
    using Obrotro.IMA.Interop;
    using Obrotro.XenApp.Commands;

    /// <summary>
    /// Converts miscellaneous objects to and from their XenAppPowerShell/IMA equivalents.
    /// </summary>
    internal static class MiscConverter
    {
        /// <summary>
        /// XOR seed for the chained password encoding in SecureStringToImaPassword; changing it
        /// changes every encoded password sent to IMA.
        /// </summary>
        private const byte PasswordEncryptionSeed = 83;

        /// <summary>
        /// Converts an XenAppPowerShell audio type into an IMA audio level value.
        /// </summary>
        /// <param name="soundType">XenAppPowerShell value to convert.</param>
        /// <returns>IMA audio level value.</returns>
        public static byte ToImaSoundType(AudioType soundType)
        {
            // Unknown and any unlisted value map to basic audio, so Unknown does not survive a round
            // trip through ToSoundType.
            switch (soundType)
            {
                case AudioType.Basic:
                    return (byte)ImaUtil.PNDataSoundTypeBasic;
                case AudioType.None:
                    return (byte)ImaUtil.PNDataSoundTypeNone;
                default:
                    return (byte)ImaUtil.PNDataSoundTypeBasic;
            }
        }

        /// <summary>
        /// Converts an IMA audio level value into Obrotro.XenApp.Commands.AudioType.
        /// </summary>
        /// <param name="imaSoundType">IMA value to convert.</param>
        /// <returns>Obrotro.XenApp.Commands.AudioType equivalent.</returns>
        public static AudioType ToSoundType(byte imaSoundType)
        {
            // Any byte other than basic or none reads back as Unknown.
            switch (imaSoundType)
            {
                case (byte)ImaUtil.PNDataSoundTypeBasic:
                    return AudioType.Basic;
                case (byte)ImaUtil.PNDataSoundTypeNone:
                    return AudioType.None;
                default:
                    return AudioType.Unknown;
            }
        }

        /// <summary>
        /// Converts an XenAppPowerShell.CpuPriorityLevel level value into
        /// an IMA CPU priority level value.
        /// </summary>
        /// <param name="level">XenAppPowerShell CPU priority level.</param>
        /// <returns>IMA DWORD CPU priority level.</returns>
        public static byte ToImaQosPriorityLevel(CpuPriorityLevel level)
        {
            // Each level maps one step apart, e.g. BelowNormal becomes COM_QOS_TYPE_LOW and
            // Critical becomes COM_QOS_TYPE_VERYHIGH.
            switch (level)
            {
                case CpuPriorityLevel.Low:
                    return ImaUtil.QosPriorityLevelLow;
                case CpuPriorityLevel.BelowNormal:
                    return ImaUtil.QosPriorityLevelBelowNormal;
                case CpuPriorityLevel.Normal:
                    return ImaUtil.QosPriorityLevelNormal;
                case CpuPriorityLevel.AboveNormal:
                    return ImaUtil.QosPriorityLevelAboveNormal;
                case CpuPriorityLevel.High:
                    return ImaUtil.QosPriorityLevelHigh;
                case CpuPriorityLevel.Unknown:

                    // Always treat none as not set.
                    return (byte)0;
            }

            // Reached only for values outside the enum, which are also treated as not set.
            return (byte)0;
        }

        /// <summary>
        /// Converts an IMA CPU priority level value into
        /// an XenAppPowerShell.CpuPriorityLevel level value.
        /// </summary>
        /// <param name="imaLevel">IMA DWORD CPU priority level.</param>
        /// <returns>XenAppPowerShell CPU priority level.</returns>
        public static CpuPriorityLevel ToThreadPriorityLevel(byte imaLevel)
        {
            switch (imaLevel)
            {
                case ImaUtil.QosPriorityLevelLow:
                    return CpuPriorityLevel.Low;
                case ImaUtil.QosPriorityLevelBelowNormal:
                    return CpuPriorityLevel.BelowNormal;
                case ImaUtil.QosPriorityLevelNormal:
                    return CpuPriorityLevel.Normal;
                case ImaUtil.QosPriorityLevelAboveNormal:
                    return CpuPriorityLevel.AboveNormal;
                case ImaUtil.QosPriorityLevelHigh:
                    return CpuPriorityLevel.High;
                case (byte)0:
                    return CpuPriorityLevel.Unknown;
            }

            // Unknown IMA bytes read back as None rather than throwing.
            return CpuPriorityLevel.Unknown;
        }

        /// <summary>
        /// Converts an XenAppPowerShell.EncryptionLevel level value into
        /// an IMA encryption level value.
        /// </summary>
        /// <param name="level">XenAppPowerShell encryption level.</param>
        /// <returns>IMA DWORD encryption level.</returns>
        public static byte ToImaEncryptionLevel(EncryptionLevel level)
        {
            // Unlisted levels, including None, fall through to COM_CFG_ENCRYPTIONTYPE_NONE.
            switch (level)
            {
                case EncryptionLevel.Basic:
                    return (byte)PNDataEncryptionLevel.Basic;
                case EncryptionLevel.LogOn:
                    return (byte)PNDataEncryptionLevel.RC5_Login;
                case EncryptionLevel.Bits40:
                    return (byte)PNDataEncryptionLevel.RC5_40;
                case EncryptionLevel.Bits56:
                    return (byte)PNDataEncryptionLevel.RC5_56;
                case EncryptionLevel.Bits128:
                    return (byte)PNDataEncryptionLevel.RC5_128;
                default:
                    return (byte)0;
            }
        }

        /// <summary>
        /// Converts an IMA encryption level value into
        /// an XenAppPowerShell.EncryptionLevel level value.
        /// </summary>
        /// <param name="imaLevel">IMA DWORD encryption level.</param>
        /// <returns>XenAppPowerShell encryption level.</returns>
        public static EncryptionLevel ToEncryptionLevel(byte imaLevel)
        {
            // Unknown IMA bytes read back as None.
            switch (imaLevel)
            {
                case (byte)PNDataEncryptionLevel.Basic:
                    return EncryptionLevel.Basic;
                case (byte)PNDataEncryptionLevel.RC5_Login:
                    return EncryptionLevel.LogOn;
                case (byte)PNDataEncryptionLevel.RC5_40:
                    return EncryptionLevel.Bits40;
                case (byte)PNDataEncryptionLevel.RC5_56:
                    return EncryptionLevel.Bits56;
                case (byte)PNDataEncryptionLevel.RC5_128:
                    return EncryptionLevel.Bits128;
                default:
                    return EncryptionLevel.Unknown;
            }
        }

        /// <summary>
        /// Converts an IMA file type into an XAFileType object.
        /// </summary>
        /// <param name="fileType">IMA file type to convert.</param>
        /// <returns>A corresponding XAFileType.</returns>
        public static XAFileType ToXAFileType(ImaFileType fileType)
        {
            return new XAFileType
            {
                FileTypeName = fileType.Name,
                FileTypeId = ImaUtil.ToUidString(fileType.FileTypeUid),
                Description = fileType.Description,
                Extensions = fileType.Extensions
            };
        }

        /// <summary>
        /// Converts an XAFileType object into an IMA file type.
        /// </summary>
        /// <param name="fileType">XAFileType to convert.</param>
        /// <returns>A corresponding IMA file type.</returns>
        public static ImaFileTypeFull ToImaFileTypeFull(XAFileType fileType)
        {
            // Null description and lists become empty values, but Extensions is passed through as
            // given, even when null.
            return new ImaFileTypeFull
            {
                Name = fileType.FileTypeName,
                Description = fileType.Description ?? string.Empty,
                Extensions = fileType.Extensions,
                MimeTypes = fileType.MimeTypes ?? new string[0],
                Executables = fileType.Executables ?? new string[0],
            };
        }

        /// <summary>
        /// Gets file type UIDs from an XAFileType array, where some file type ids have already been filled in.
        /// </summary>
        /// <param name="fileTypes">File types to get the UIDs from (fill out both names and IDs, to reduce lookups).</param>
        /// <param name="handler">Handler to return errors to.</param>
        /// <returns>Array of <see cref="ulong"/> values of the <paramref name="fileTypes"/> ids and names given to this method.</returns>
        public static ulong[] GetFileTypeUids(XAFileType[] fileTypes, ErrorHandler handler)
        {
            // Null input yields null rather than an empty array, so callers can tell "not given"
            // from "none".
            if (fileTypes == null)
            {
                return null;
            }

            var retValue = new List<ulong>();

            // Order of preference: an explicit id, then a name that is itself an id, then a lookup
            // by upper-cased name.
            foreach (XAFileType fileType in fileTypes)
            {
                if (!string.IsNullOrEmpty(fileType.FileTypeId))
                {
                    retValue.Add(ImaUtil.UidStringToUInt64(fileType.FileTypeId));
                }
                else if (CommandsService.IsId(fileType.FileTypeName))
                {
                    retValue.Add(ImaUtil.UidStringToUInt64(fileType.FileTypeName));
                }
                else
                {
                    ulong ft;
                    // A name that fails to resolve is reported to the handler and skipped, so the
                    // result can be shorter than the input.
                    if (handler.CheckImaError(ImaInterop.ComApp.GetFileTypeUidByName(fileType.FileTypeName.ToUpperInvariant(), false, out ft), LocalizedStrings.CannotFindFileTypeName(fileType.FileTypeName), "GetFileTypeUidByName", fileType))
                    {
                        retValue.Add(ft);
                    }
                }
            }

            return retValue.ToArray();
        }

        /// <summary>
        /// Converts an IMA 1 byte value to an XenAppPowerShell zone ranking.
        /// </summary>
        /// <param name="p">IMA value to convert from.</param>
        /// <returns>XenAppPowerShell value to return.</returns>
        public static ZoneElectionPreference ToZoneElectionPreference(byte p)
        {
            // 100 is matched as a literal for MostPreferred; unlisted bytes read as NotPreferred.
            switch (p)
            {
                case (byte)MasterRanking.Master:
                    return ZoneElectionPreference.MostPreferred;
                case (byte)MasterRanking.Backup:
                    return ZoneElectionPreference.Preferred;
                case (byte)MasterRanking.Member:
                    return ZoneElectionPreference.DefaultPreference;
                case (byte)MasterRanking.DoNotBecomeMaster:
                    return ZoneElectionPreference.NotPreferred;
                case 100:
                    return ZoneElectionPreference.MostPreferred;
                default:
                    return ZoneElectionPreference.NotPreferred;
            }
        }

        /// <summary>
        /// Converts an XenAppPowerShell zone ranking to an IMA 1 byte value.
        /// </summary>
        /// <param name="p">XenAppPowerShell value to convert from.</param>
        /// <returns>IMA value to return.</returns>
        public static byte ToByte(ZoneElectionPreference p)
        {
            // Unknown and WorkerMode fall to the member ranking, so neither survives a round trip
            // through ToZoneElectionPreference.
            switch (p)
            {
                case ZoneElectionPreference.MostPreferred:
                    return (byte)MasterRanking.Master;
                case ZoneElectionPreference.Preferred:
                    return (byte)MasterRanking.Backup;
                case ZoneElectionPreference.DefaultPreference:
                    return (byte)MasterRanking.Member;
                case ZoneElectionPreference.NotPreferred:
                    return (byte)MasterRanking.DoNotBecomeMaster;
                default:
                    return (byte)MasterRanking.Member;
            }
        }

        /// <summary>
        /// Converts a <see cref="ObrotroCredential"/> into a an <see cref="ImaCredential"/>.
        /// </summary>
        /// <param name="cred">Credential to convert.</param>
        /// <returns>ImaCredential object, that has no AA name if the user name did not contain one.</returns>
        public static ImaCredential ToImaCredential(ObrotroCredential cred)
        {
            // A null credential still yields an empty ImaCredential rather than null.
            var resCred = new ImaCredential();
            if (cred != null)
            {
                string[] temp = cred.UserName.Split('\\');
                if (temp != null && temp.Length > 1)
                {
                    resCred.AAName = temp[0];
                    resCred.UserName = temp[1];
                }
                else
                {
                    resCred.UserName = cred.UserName;
                }

                resCred.PasswordBytes = SecureStringToImaPassword(cred.Password);
            }

            return resCred;
        }

        /// <summary>
        /// Delegate to perform a string action on a password.
        /// </summary>
        /// <param name="str">Password in insecure string form.</param>
        internal delegate void SecureStringTask(string str);

        /// <summary>
        /// Performs a task on a secure string without leaving a plaintext string in memory after the call (the string that is created is zeroed out before being freed).
        /// </summary>
        /// <param name="str">Secure string to get the insecure string from.</param>
        /// <param name="task">Task to perform.</param>
        internal static void PerformSecureStringTask(SecureString str, SecureStringTask task)
        {
            // The plaintext buffer is preallocated and pinned so the GC cannot move or copy it
            // before it is zeroed in the cleanup delegate.
            GCHandle gch;

            // A null secure string is passed to the task as null.
            if (str == null)
            {
                task(null);
                return;
            }

            int length = str.Length;
            string insecurePassword = new string('\0', length);
            gch = default(GCHandle);

            // The outer cleanup zeroes and unpins the buffer even if the task throws.
            RuntimeHelpers.ExecuteCodeWithGuaranteedCleanup(delegate
            {
                RuntimeHelpers.PrepareConstrainedRegions();
                try
                {
                }
                finally
                {
                    // Allocating inside a finally of a constrained region keeps a thread abort
                    // from leaving the handle allocated but unrecorded.
                    gch = GCHandle.Alloc(insecurePassword, GCHandleType.Pinned);
                }
                IntPtr passwordPtr = IntPtr.Zero;

                // The inner cleanup zeroes and frees the BSTR as soon as the copy is done.
                RuntimeHelpers.ExecuteCodeWithGuaranteedCleanup(delegate
                {
                    RuntimeHelpers.PrepareConstrainedRegions();
                    try
                    {
                    }
                    finally
                    {
                        passwordPtr = Marshal.SecureStringToBSTR(str);
                    }

                    IntPtr secureStr = passwordPtr;
                    IntPtr insecureStr = gch.AddrOfPinnedObject();

                    // Copies one UTF-16 unit per step straight into the pinned string's memory, so
                    // no other managed copy is made.
                    for (int i = 0; i < length; i++)
                    {
                        Marshal.WriteInt16(insecureStr, i * sizeof(char), Marshal.ReadInt16(secureStr, i * sizeof(char)));
                    }
                }, delegate
                {
                    if (passwordPtr != IntPtr.Zero)
                    {
                        Marshal.ZeroFreeBSTR(passwordPtr);
                    }
                }, null);

                // The task must not keep the string; it is zeroed as soon as this returns.
                task(insecurePassword);
            }, delegate
            {
                if (gch.IsAllocated)
                {
                    IntPtr ptr = gch.AddrOfPinnedObject();
                    for (int i = 0; i < length; i++)
                    {
                        Marshal.WriteInt16(ptr, i * sizeof(char), (char)0);
                    }

                    gch.Free();
                }
            }, null);
        }

        /// <summary>
        /// Converts an IMA icon blob into an <see cref="XAApplicationIcon"/> object.
        /// </summary>
        /// <param name="name">Name of the icon.</param>
        /// <param name="ico">IMA representation of the icon, without the IMA file header (the length should be added by the client when sent to IMA).</param>
        /// <returns>An XAApplicationIcon object.</returns>
        public static XAApplicationIcon ToXAApplicationIcon(string name, byte[] ico)
        {
            return new XAApplicationIcon(ico)
            {
                BrowserName = name,
                IconFormats = ImaInterop.IconConverter.GetFormats(ico).ToArray()
            };
        }

        /// <summary>
        /// Converts a profile file type association into an XAFileType object.
        /// </summary>
        /// <param name="ft">Profile file type association to convert.</param>
        /// <returns>A corresponding XAFileType.</returns>
        public static XAFileType ToXAFileType(RadeProfileFileTypeAssociation ft)
        {
            return new XAFileType
            {
                FileTypeName = ft.Name,
                Description = ft.Description,
                Extensions = ft.Extensions.ToArray<string>(),
                MimeTypes = ft.MimeTypes.ToArray<string>(),
                Executables = ft.Executables.ToArray<string>(),
            };
        }

        /// <summary>
        /// Converts an IMA driver information block into an XAPrinterDriver object.
        /// </summary>
        /// <param name="drv">IMA driver information block to convert.</param>
        /// <param name="server">XenApp server the driver is located at.</param>
        /// <returns>XAPrinterDriver object.</returns>
        public static XAPrinterDriver ToXAPrinterDriver(ImaDriverInfo drv, string server)
        {
            return new XAPrinterDriver
            {
                DriverName = drv.DriverName,
                ServerName = server,
                DriverId = ImaUtil.ToUidString(drv.DriverUid)
            };
        }

        /// <summary>
        /// Converts an uint IPv4 address into a string low/big-endian dependent.
        /// </summary>
        /// <param name="ip">IPv4 address represented as an uint.</param>
        /// <returns>Converted string representing the IPv4 address.</returns>
        public static string UintToIpString(uint ip)
        {
            // Read it the correct endian
            IPAddress ipAddr = new IPAddress(ip);
            var ipBytes = ipAddr.GetAddressBytes();
            Array.Reverse(ipBytes);
            var normIp = BitConverter.ToUInt32(ipBytes, 0);

            // Convert it into a normalized string
            return new IPAddress(normIp).ToString();
        }

        /// <summary>
        /// Converts an string of IPv4 address into an uint representation low/big-endian independent.
        /// </summary>
        /// <param name="ip">String representing IPv4 address.</param>
        /// <returns>Converted uint IPv4 address.</returns>
        public static uint StringToUintIp(string ip)
        {
            try
            {
                // Ipv4 without splitting multiple times
                IPAddress ipAddr = IPAddress.Parse(ip);
                var ipBytes = ipAddr.GetAddressBytes();
                return (uint)ipBytes[0] << 24 | (uint)ipBytes[1] << 16 | (uint)ipBytes[2] << 8 | ipBytes[3];
            }
            catch (FormatException)
            {
                // An unparsable string yields 0. A null string throws instead, because it is not a
                // FormatException.
                return 0;
            }
        }

        /// <summary>
        /// Sets a flag (based on boolean condition) inside a value.
        /// </summary>
        /// <param name="val">Value to set the value in.</param>
        /// <param name="condition">Condition that will use to either set the value or not.</param>
        /// <param name="flagValue">The value to set the value to if the condition is true.</param>
        /// <returns>New value with flag set (or unset).</returns>
        public static uint SetFlag(uint val, bool condition, uint flagValue)
        {
            if (condition)
            {
                val = val | flagValue;
            }
            else
            {
                // The flag bits are cleared and all other bits kept, e.g. SetFlag(0x7, false, 0x2)
                // gives 0x5.
                val = val & ~flagValue;
            }

            return val;
        }

        /// <summary>
        /// Sets a flag (based on boolean condition) inside a value.
        /// </summary>
        /// <param name="val">Value to set the value in.</param>
        /// <param name="condition">Condition that will use to either set the value or not.</param>
        /// <param name="flagValue">The value to set the value to if the condition is true.</param>
        /// <returns>New value with flag set (or unset).</returns>
        public static byte SetFlag(byte val, bool condition, uint flagValue)
        {
            uint tempVal = val;
            if (condition)
            {
                tempVal = tempVal | flagValue;
            }
            else
            {
                tempVal = tempVal & ~flagValue;
            }

            // The result must fit in a byte. Setting a flag above 0xFF makes Convert.ToByte throw
            // an OverflowException.
            val = Convert.ToByte(tempVal);
            return val;
        }

        /// <summary>
        /// Converts the exacted string version of product edition to a product edition.
        /// </summary>
        /// 
        /// <param name="edition">Edition name to convert.</param>
        /// 
        /// <returns>Product edition value.</returns>
        internal static ProductEdition ToProductEdition(string edition)
        {
            // The codes are matched case-sensitively; a null or unknown code gives Unknown.
            switch (edition)
            {
                case "STD":
                    return ProductEdition.Standard;
                case "ADV":
                    return ProductEdition.Advanced;
                case "ENT":
                    return ProductEdition.Enterprise;
                case "PLT":
                    return ProductEdition.Platinum;
            }
            return ProductEdition.Other;
        }

        /// <summary>
        /// Gets file types from the specified profile, optionally limited to a specific program in the profile.
        /// </summary>
        /// <param name="profileLocation">Location of the profile.</param>
        /// <param name="profileProgramName">Optional name of a program in the profile.</param>
        /// <param name="force">Whether to ignore errors loading the profile.</param>
        /// <param name="handler">Error handler to invoke when errors loading the profile.</param>
        /// <returns>Enumeration of profile file types.</returns>
        internal static IEnumerable<XAFileType> GetFileTypesFromProfile(string profileLocation, string profileProgramName, bool force, ErrorHandler handler)
        {
            RadeProfile profile = null;

            try
            {
                profile = ImaInterop.RadeProfileServices.LoadProfile(profileLocation);
            }
            catch (Exception ex)
            {
                // With force, the load error is only traced and the sequence is empty.
                LocalTrace.TraceError(ex.Message);
                if (!force)
                {
                    handler.AddError(LocalizedStrings.ErrorReadingProfile(profileLocation) + ": " + ex.Message, "GetFileTypesFromProfile.LoadProfile", IMAResult.Failure, profileLocation);
                }
            }

            // This is an iterator, so the profile loads only when enumeration starts, not when the
            // method is called.
            if (profile != null)
            {
                foreach (RadeProfileApp app in profile.Apps)
                {
                    // A null program name takes file types from every app in the profile.
                    if (profileProgramName == null || app.Name == profileProgramName)
                    {
                        foreach (RadeProfileFileTypeAssociation fileType in app.FileTypeAssociations)
                        {
                            yield return ToXAFileType(fileType);
                        }
                    }
                }
            }
        }

        public static byte[] SecureStringToImaPassword(SecureString password)
        {
            IntPtr pr = Marshal.SecureStringToGlobalAllocUnicode(password);
            try
            {
                // Get the unicode length.
                int i = 0;
                // Scans for the terminating NUL to find the length in bytes; an embedded NUL would
                // cut the password short.
                while (Marshal.ReadInt16(pr, i) != 0)
                {
                    i += sizeof(char);
                }

                // Encode the characters using xor.
                i += sizeof(char);
                byte[] buffer = new byte[i];
                buffer[0] = (byte)(Marshal.ReadByte(pr, 0) ^ PasswordEncryptionSeed);
                for (int j = 1; j < i; j++)
                {
                    // Each byte is XORed with the previous encoded byte XOR the seed, so the bytes
                    // must be encoded in order.
                    buffer[j] = (byte)(Marshal.ReadByte(pr, j) ^ (buffer[j - 1] ^ (byte)PasswordEncryptionSeed));
                }

                return buffer;
            }
            finally
            {
                // The unmanaged plaintext is zeroed before it is freed, even if the encoding
                // throws.
                Marshal.ZeroFreeGlobalAllocUnicode(pr);
            }
        }

        /// <summary>
        /// Converts an IMA 1 byte value to an XenAppPowerShell LogOnMode.
        /// </summary>
        /// <param name="mode">IMA value to convert from.</param>
        /// <returns>XenAppPowerShell value to return from.</returns>
        internal static LogOnMode ToLogOnMode(byte mode)
        {
            // Bytes 4 and above read as Unknown.
            switch (mode)
            {
                case 0:
                    return LogOnMode.AllowLogOns;
                case 1:
                    return LogOnMode.ProhibitNewLogOnsUntilRestart;
                case 2:
                    return LogOnMode.ProhibitNewLogOns;
                case 3:
                    return LogOnMode.ProhibitLogOns;
                default:
                    return LogOnMode.Unknown;
            }
        }

        /// <summary>
        /// Converts an XenAppPowerShell LogOnMode to an IMA 1 byte value.
        /// </summary>
        /// <param name="mode">XenAppPowerShell value to convert from.</param>
        /// <returns>IMA value to return.</returns>
        internal static byte ToLogOnControl(this LogOnMode mode)
        {
            // Unknown has no IMA code and is written as 0, which is AllowLogOns.
            switch (mode)
            {
                case LogOnMode.AllowLogOns:
                    return 0;
                case LogOnMode.ProhibitNewLogOnsUntilRestart:
                    return 1;
                case LogOnMode.ProhibitNewLogOns:
                    return 2;
                case LogOnMode.ProhibitLogOns:
                    return 3;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Converts an IMA 1 byte value to an XenAppPowerShell PcmMode.
        /// </summary>
        /// <param name="mode">IMA value to convert from.</param>
        /// <returns>XenAppPowerShell value to return from.</returns>
        internal static PcmMode ToPcmMode(byte mode)
        {
            switch (mode)
            {
                case 0:
                    return PcmMode.Normal;
                case 1:
                    return PcmMode.DrainUntilRestart;
                case 2:
                    return PcmMode.Drain;
                default:
                    return PcmMode.Unknown;
            }
        }

        /// <summary>
        /// Reads a secure string into a plain string, for the IMA calls that take the password as
        /// text. A null secure string gives null.
        /// </summary>
        /// <param name="str">Secure string to read.</param>
        /// <returns>The plain text.</returns>
        internal static string ToString(SecureString str)
        {
            if (str == null)
            {
                return null;
            }
            IntPtr ptr = Marshal.SecureStringToGlobalAllocUnicode(str);
            try
            {
                return Marshal.PtrToStringUni(ptr, str.Length);
            }
            finally
            {
                Marshal.ZeroFreeGlobalAllocUnicode(ptr);
            }
        }

        /// <summary>
        /// Splits an IMA printer driver platform byte into the OS version and the bitness. An
        /// unknown platform gives a null version.
        /// </summary>
        /// <param name="platform">IMA platform value.</param>
        /// <param name="osVersion">Windows version of the platform.</param>
        /// <param name="is64Bit">Whether the platform is 64-bit.</param>
        internal static void ToOSVersion(this byte platform, out Version osVersion, out bool is64Bit)
        {
            is64Bit = platform == ImaUtil.DriverOSWin2K3X64 || platform == ImaUtil.DriverOSWin2K8X64;
            switch (platform)
            {
                case ImaUtil.DriverOSTse40:
                    osVersion = new Version(4, 0);
                    break;
                case ImaUtil.DriverOSWin2K:
                    osVersion = new Version(5, 0);
                    break;
                case ImaUtil.DriverOSWin2K3:
                case ImaUtil.DriverOSWin2K3X64:
                    osVersion = new Version(5, 2);
                    break;
                case ImaUtil.DriverOSWin2K8:
                case ImaUtil.DriverOSWin2K8X64:
                    osVersion = new Version(6, 0);
                    break;
                default:
                    osVersion = null;
                    break;
            }
        }

        /// <summary>
        /// Packs an OS version and bitness into the IMA printer driver platform byte; the inverse
        /// of the split above. A version with no platform gives 0.
        /// </summary>
        /// <param name="osVersion">Windows version (major and minor are compared).</param>
        /// <param name="is64Bit">Whether the platform is 64-bit.</param>
        /// <returns>IMA platform value.</returns>
        internal static byte ToOSVersion(this Version osVersion, bool is64Bit)
        {
            if (osVersion == null)
            {
                return 0;
            }
            switch (osVersion.Major * 10 + osVersion.Minor)
            {
                case 40:
                    return is64Bit ? (byte)0 : ImaUtil.DriverOSTse40;
                case 50:
                    return is64Bit ? (byte)0 : ImaUtil.DriverOSWin2K;
                case 52:
                    return is64Bit ? ImaUtil.DriverOSWin2K3X64 : ImaUtil.DriverOSWin2K3;
                case 60:
                    return is64Bit ? ImaUtil.DriverOSWin2K8X64 : ImaUtil.DriverOSWin2K8;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Converts icon data into an <see cref="XAIcon"/> object with the formats it holds.
        /// </summary>
        /// <param name="ico">Icon data.</param>
        /// <returns>An XAIcon object.</returns>
        public static XAIcon ToXAIcon(this byte[] ico)
        {
            return new XAIcon
            {
                IconData = ico,
                IconFormats = ImaInterop.IconConverter.GetFormats(ico).ToArray()
            };
        }

        /// <summary>
        /// Converts an application of a streaming profile into an XAProfileApplication object.
        /// </summary>
        /// <param name="app">Profile application to convert.</param>
        /// <returns>A corresponding XAProfileApplication.</returns>
        public static XAProfileApplication ToXAProfileApplication(RadeProfileApp app)
        {
            return new XAProfileApplication
            {
                ProgramName = app.Name,
                DefaultIcon = app.DefaultIcon == null ? null : app.DefaultIcon.ToXAIcon(),
                Icons = app.Icons.Select(icon => icon.ToXAIcon()).ToArray(),
                FileTypes = app.FileTypeAssociations.Select(ft => ToXAFileType(ft)).ToArray()
            };
        }
    }
}
