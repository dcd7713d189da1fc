using System;
using System.Collections.Generic;

namespace Obrotro.IMA
{
    public class LMLoadByRange<T>
    {
        public T NoLoad { get; set; }
        public T FullLoad { get; set; }
    }

    public class LMLoadByAppSession
    {
        public ulong AppUid { get; set; }
        public LMLoadByRange<UInt16> Range { get; set; }
    }

    public class LMLoadBySchedule
    {
        public uint Settings { get; set; }
        /// <summary>
        /// Valid only when Settings is 0x0000000e.
        /// </summary>
        public uint HostId { get; set; }    //valid only when settings == 0x0000000e /* Scheduling on a specific host */
        //hourly load for each day of the week since "Days of Week" is a bitwise flag
        public ulong[] Calendar { get; set; }   // [7];    

    }

    public class LMLoadByIPRange
    {
        /// <summary>
        /// Holds the IP family setting; IPRanges always holds uints.
        /// </summary>
        public uint Settings { get; set; }  // IP family, so 4 byte for IPv4 and 16 bytes for IPv6
        /// <summary>
        /// Pairs of from and to addresses, so the length should be even; an odd trailing entry is
        /// still written but not counted.
        /// </summary>
        public uint[] IPRanges { get; set; }    // IP range array, format is [ip1from, ip1to, ip2from, ip2to...]
    }

    public class LMRule
    {
        public ulong Uid { get; set; }
        public ushort RuleType { get; set; }
        public ushort ChangeType { get; set; }
        public LMLoadByRange<UInt16> Range16 { get; set; }
        public LMLoadByRange<UInt32> Range32 { get; set; }
        public LMLoadBySchedule Schedule { get; set; }
        public LMLoadByAppSession AppSession { get; set; }
        public LMLoadByIPRange IPRange { get; set; }
        public ushort Version { get; set; }

        /// <summary>
        /// Serializes the parameter for this rule type with BitConverter, so byte order follows the
        /// machine.
        /// </summary>
        public byte[] GetRuleParameter()
        {
            List<byte> ruleParameter = new List<byte>();
            // Unlisted rule types return an empty array.
            switch (RuleType)
            {
                case 1:
                case 3:
                case 11:
                case 14:
                    // Two ushorts, 4 bytes in total.
                    ruleParameter.AddRange(BitConverter.GetBytes(Range16.FullLoad));
                    ruleParameter.AddRange(BitConverter.GetBytes(Range16.NoLoad));
                    break;
                case 2:
                case 4:
                case 6:
                case 7:
                case 8:
                    // Two uints, 8 bytes in total.
                    ruleParameter.AddRange(BitConverter.GetBytes(Range32.FullLoad));
                    ruleParameter.AddRange(BitConverter.GetBytes(Range32.NoLoad));
                    break;
                case 9:
                    ruleParameter.AddRange(BitConverter.GetBytes(IPRange.Settings));
                    //Write the number of pairs (expect caller to pass number of ips presented as number of pairs)
                    ruleParameter.AddRange(BitConverter.GetBytes(IPRange.IPRanges.Length / 2));
                    foreach (uint addr in IPRange.IPRanges)
                    {
                        ruleParameter.AddRange(BitConverter.GetBytes(addr));
                    }
                    break;
                case 5:
                    // Seven ulongs make 56 bytes, then two uints, for 64 bytes when Calendar has 7
                    // entries.
                    foreach (ulong calvalue in Schedule.Calendar)
                    {
                        ruleParameter.AddRange(BitConverter.GetBytes(calvalue));
                    }
                    ruleParameter.AddRange(BitConverter.GetBytes(Schedule.Settings));
                    ruleParameter.AddRange(BitConverter.GetBytes(Schedule.HostId));
                    break;
                case 10:
                    // 8 bytes of app uid and two ushorts, 12 bytes in total.
                    ruleParameter.AddRange(BitConverter.GetBytes(AppSession.AppUid));
                    ruleParameter.AddRange(BitConverter.GetBytes(AppSession.Range.FullLoad));
                    ruleParameter.AddRange(BitConverter.GetBytes(AppSession.Range.NoLoad));
                    break;
                case 13:
                    // For LoadThrottling, a timeout is handled in place of NoLoad.  The unit is one second.
                    ruleParameter.AddRange(BitConverter.GetBytes(Range32.FullLoad));
                    break;
            }
            return ruleParameter.ToArray();

        }
    }
}
