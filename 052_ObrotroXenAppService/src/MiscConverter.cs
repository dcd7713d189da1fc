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
            // Low and any unlisted value map to AUDIO_HIGH, so Low does not survive a round trip
            // through ToSoundType.
            switch (soundType)
            {
                case AudioType.High:
                    return (byte)ImaAudioType.AUDIO_HIGH;
                case AudioType.Medium:
                    return (byte)ImaAudioType.AUDIO_MED;
                default:
                    return (byte)ImaAudioType.AUDIO_HIGH;
            }
        }

        /// <summary>
        /// Converts an IMA audio level value into Obrotro.XenApp.Commands.AudioType.
        /// </summary>
        /// <param name="imaSoundType">IMA value to convert.</param>
        /// <returns>Obrotro.XenApp.Commands.AudioType equivalent.</returns>
        public static AudioType ToSoundType(byte imaSoundType)
        {
            // Any byte other than high or medium reads back as Low.
            switch (imaSoundType)
            {
                case (byte)ImaAudioType.AUDIO_HIGH:
                    return AudioType.High;
                case (byte)ImaAudioType.AUDIO_MED:
                    return AudioType.Medium;
                default:
                    return AudioType.Low;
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
                    return (byte)ImaQosPriorityType.COM_QOS_TYPE_VERYLOW;
                case CpuPriorityLevel.BelowNormal:
                    return (byte)ImaQosPriorityType.COM_QOS_TYPE_LOW;
                case CpuPriorityLevel.Normal:
                    return (byte)ImaQosPriorityType.COM_QOS_TYPE_MEDIUM;
                case CpuPriorityLevel.High:
                    return (byte)ImaQosPriorityType.COM_QOS_TYPE_HIGH;
                case CpuPriorityLevel.Critical:
                    return (byte)ImaQosPriorityType.COM_QOS_TYPE_VERYHIGH;
                case CpuPriorityLevel.None:

                    // Always treat none as not set.
                    return (byte)ImaQosPriorityType.COM_QOS_TYPE_NONE;
            }

            // Reached only for values outside the enum, which are also treated as not set.
            return (byte)ImaQosPriorityType.COM_QOS_TYPE_NONE;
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
                case (byte)ImaQosPriorityType.COM_QOS_TYPE_VERYLOW:
                    return CpuPriorityLevel.Low;
                case (byte)ImaQosPriorityType.COM_QOS_TYPE_LOW:
                    return CpuPriorityLevel.BelowNormal;
                case (byte)ImaQosPriorityType.COM_QOS_TYPE_MEDIUM:
                    return CpuPriorityLevel.Normal;
                case (byte)ImaQosPriorityType.COM_QOS_TYPE_HIGH:
                    return CpuPriorityLevel.High;
                case (byte)ImaQosPriorityType.COM_QOS_TYPE_VERYHIGH:
                    return CpuPriorityLevel.Critical;
                case (byte)ImaQosPriorityType.COM_QOS_TYPE_NONE:
                    return CpuPriorityLevel.None;
            }

            // Unknown IMA bytes read back as None rather than throwing.
            return CpuPriorityLevel.None;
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
                    return (byte)ImaCfgEncryptionType.COM_CFG_ENCRYPTIONTYPE_BASIC;
                case EncryptionLevel.LogOn:
                    return (byte)ImaCfgEncryptionType.COM_CFG_ENCRYPTIONTYPE_LOGIN;
                case EncryptionLevel.RC5Bit40:
                    return (byte)ImaCfgEncryptionType.COM_CFG_ENCRYPTIONTYPE_RC5_0_COMPATIBLE;
                case EncryptionLevel.RC5Bit56:
                    return (byte)ImaCfgEncryptionType.COM_CFG_ENCRYPTIONTYPE_RC5_56_COMPATIBLE;
                case EncryptionLevel.RC5Bit128:
                    return (byte)ImaCfgEncryptionType.COM_CFG_ENCRYPTIONTYPE_RC5_128_LOGIN_COMPATIBLE;
                default:
                    return (byte)ImaCfgEncryptionType.COM_CFG_ENCRYPTIONTYPE_NONE;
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
                case (byte)ImaCfgEncryptionType.COM_CFG_ENCRYPTIONTYPE_BASIC:
                    return EncryptionLevel.Basic;
                case (byte)ImaCfgEncryptionType.COM_CFG_ENCRYPTIONTYPE_LOGIN:
                    return EncryptionLevel.LogOn;
                case (byte)ImaCfgEncryptionType.COM_CFG_ENCRYPTIONTYPE_RC5_0_COMPATIBLE:
                    return EncryptionLevel.RC5Bit40;
                case (byte)ImaCfgEncryptionType.COM_CFG_ENCRYPTIONTYPE_RC5_56_COMPATIBLE:
                    return EncryptionLevel.RC5Bit56;
                case (byte)ImaCfgEncryptionType.COM_CFG_ENCRYPTIONTYPE_RC5_128_LOGIN_COMPATIBLE:
                    return EncryptionLevel.RC5Bit128;
                default:
                    return EncryptionLevel.None;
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
                case (byte)ImaHostRanking.MRSTATE_NEVER:
                    return ZoneElectionPreference.Never;
                case (byte)ImaHostRanking.MRSTATE_PREFERRED:
                    return ZoneElectionPreference.Preferred;
                case (byte)ImaHostRanking.MRSTATE_DISREGARD:
                    return ZoneElectionPreference.Disregard;
                case (byte)ImaHostRanking.MRSTATE_FILTER:
                    return ZoneElectionPreference.Filter;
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
            // MostPreferred and NotPreferred both fall to MRSTATE_NEUTRAL, so neither survives a
            // round trip through ToZoneElectionPreference.
            switch (p)
            {
                case ZoneElectionPreference.Never:
                    return (byte)ImaHostRanking.MRSTATE_NEVER;
                case ZoneElectionPreference.Preferred:
                    return (byte)ImaHostRanking.MRSTATE_PREFERRED;
                case ZoneElectionPreference.Disregard:
                    return (byte)ImaHostRanking.MRSTATE_DISREGARD;
                case ZoneElectionPreference.Filter:
                    return (byte)ImaHostRanking.MRSTATE_FILTER;
                default:
                    return (byte)ImaHostRanking.MRSTATE_NEUTRAL;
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
                var result = (uint)ipBytes[0] << 24 | (uint)ipBytes[1] << 16 | (uint)ipBytes[2] << 8 | ipBytes[3];
                return result;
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
                case "ADV":
                    return ProductEdition.Advanced;
                case "ENT":
                    return ProductEdition.Enterprise;
                case "PLT":
                    return ProductEdition.Platinum;
            }
            return ProductEdition.Unknown;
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
            // Bytes 4 and above read as Prohibited.
            switch (mode)
            {
                case 0:
                    return LogOnMode.RoundRobin;
                case 1:
                    return LogOnMode.LeastInitiations;
                case 2:
                    return LogOnMode.ZoneLeastInitiations;
                case 3:
                    return LogOnMode.Restricted;
                default:
                    return LogOnMode.Prohibited;
            }
        }

        /// <summary>
        /// Converts an XenAppPowerShell LogOnMode to an IMA 1 byte value.
        /// </summary>
        /// <param name="mode">XenAppPowerShell value to convert from.</param>
        /// <returns>IMA value to return.</returns>
        internal static byte ToLogOnControl(LogOnMode mode)
        {
            // Prohibited has no IMA code here and is written as 0, which is RoundRobin.
            switch (mode)
            {
                case LogOnMode.RoundRobin:
                    return 0;
                case LogOnMode.LeastInitiations:
                    return 1;
                case LogOnMode.ZoneLeastInitiations:
                    return 2;
                case LogOnMode.Restricted:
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
                    return PcmMode.Disabled;
                case 1:
                    return PcmMode.Enabled;
                case 2:
                    return PcmMode.Automatic;
                default:
                    return PcmMode.Unknown;
            }
        }
    }
}
