using System;
using System.Collections.Generic;

namespace Obrotro.IMA
{
    /// <summary>
    /// This class represents a Load Evaluator and the Rules in it.  See <see cref="ICustomMarshalledType" />.
    /// </summary>
    public class LMLoadEvaluatorAndRules : LMLoadEvaluator
    {
        /// <summary>
        /// Collection of Load Evaluator Rules.
        /// </summary>
        public LMRule[] Rules { get; set; }

        /// <summary>
        /// Marshal Load Evaluator Rules.
        /// </summary>
        /// <param name="writer">MessageWriter object that the command will be written to.</param>
        /// <exception cref="System.ArgumentNullException">Thrown if parameter 'writer' is null.</exception>
        /// <exception cref="System.ImaException">Thrown if an IMA related exception occurs.  Do not derrive from this exception.</exception>
        public override void Marshal(MessageWriter writer) 
        {
            // The base writes the header; the rule list follows directly, and when Rules is null
            // no count is written at all.
            base.Marshal(writer);
            if ( Rules != null )
            {
                // An int count, while UnMarshal reads the count back as a uint.
                writer.Write(Rules.Length);
                foreach (LMRule rule in Rules)
                {
                    // The change type precedes each rule only for an existing evaluator, matching
                    // the Uid rule in the base.
                    if (Uid != 0)
                        writer.Write(rule.ChangeType);

                    // Built for every rule even when the change type does not use it, so the
                    // rule's matching range or table must be set or this throws.
                    byte[] ruleParameter = rule.GetRuleParameter();
                    switch (rule.ChangeType)
                    {
                        // Change type 1 writes the full rule by name; a zero ushort sits before
                        // the optional version.
                        case 1:
                            writer.Write(ImaUtil.GetRuleName(rule.RuleType));
                            writer.Write((ushort)0);
                            if (Uid != 0)
                                writer.Write(rule.Version);
                            // The length is cast to ushort, so a parameter longer than 65535 bytes
                            // would be truncated in the prefix.
                            writer.Write((ushort)ruleParameter.Length);
                            writer.Write(ruleParameter, 0, ruleParameter.Length);
                            break;

                        // Only the rule Uid is sent for this change type.
                        case 3:	// updated settings, different message structure
                            writer.Write(rule.Uid);
                            break;

                        // Sends the rule Uid, version and parameter without the rule name.
                        case 2:	// updated rule, different message structure
                            writer.Write(rule.Uid);
                            writer.Write(rule.Version);
                            writer.Write((ushort)ruleParameter.Length);
                            writer.Write(ruleParameter, 0, ruleParameter.Length);
                            break;
                    }
                }
            }
        }
        /// <summary>
        /// UnMarshal Load Evaluator Rule information.
        /// </summary>
        /// <param name="reader">MessageReader object that the will be used to retrieve the data that needs to be unmarshaled into this object.</param>
        /// <exception cref="System.ArgumentNullException">Thrown if parameter 'reader' is null.</exception>
        /// <exception cref="System.ImaException">Thrown if an IMA related exception occurs.  Do not derrive from this exception.</exception>
        public override void UnMarshal(MessageReader reader) 
         {
            // No null check on reader here, unlike the base, so a null reader fails with
            // NullReferenceException.
            Name = reader.ReadString();
            Uid = reader.ReadULong();
            Description = reader.ReadString();
            // The default flag is derived from the two reserved evaluator names, not read from the
            // stream.
            IsDefault = ((Name == "MFDefaultLE") || (Name == "LMSDefaultLE"));
            List<LMRule> RulesList = new List<LMRule>();

            uint count = reader.ReadUInt();
            for (uint i = 0; i < count; i++)
            {
                LMRule rule = new LMRule();
                string name = reader.ReadString();
                rule.RuleType = ImaUtil.GetRuleType(name);
                rule.Uid = reader.ReadULong();
                // Version, length and settings are read and discarded, so the parameter parse
                // below relies on the rule name alone.
                reader.ReadUShort();                    // version.
                reader.ReadUShort();                    // length.
                reader.ReadUShort();                    // settings.
                // Any name not listed leaves all parameter fields null and reads no parameter
                // bytes, which misaligns the stream if such a rule carries data.
                if ((name == "CPUUtil") || (name == "MemoryUsage") || (name == "NumUsers") || (name == "FixedLoad"))
                {
                    rule.Range16 = new LMLoadByRange<UInt16>();
                    rule.Range16.FullLoad = reader.ReadUShort();
                    rule.Range16.NoLoad = reader.ReadUShort();
                }
                else if ((name == "ContextSwitches") || (name == "PageFaults") || (name == "PageSwap") || (name == "DiskIO") || (name == "DiskOps"))
                {
                    rule.Range32 = new LMLoadByRange<UInt32>();
                    rule.Range32.FullLoad = reader.ReadUInt();
                    rule.Range32.NoLoad = reader.ReadUInt();
                }
                else if (name == "LoadThrottling")
                {
                    rule.Range32 = new LMLoadByRange<UInt32>();
                    // Only one value is stored for load throttling; NoLoad stays 0.
                    rule.Range32.FullLoad = reader.ReadUInt();
                }
                else if (name == "AppUsers")
                {
                    rule.AppSession = new LMLoadByAppSession();
                    rule.AppSession.AppUid = reader.ReadULong();
                    rule.AppSession.Range = new LMLoadByRange<UInt16>();
                    rule.AppSession.Range.FullLoad = reader.ReadUShort();
                    rule.AppSession.Range.NoLoad = reader.ReadUShort();
                }
                else if (name == "Subnet")
                {
                    rule.IPRange = new LMLoadByIPRange();
                    rule.IPRange.Settings = reader.ReadUInt();
                    // The stream gives a pair count; doubling it yields the number of uints, for
                    // example 3 ranges gives 6 values.
                    uint entryCount = (reader.ReadUInt() * 2);   //count to number of uints
                    List<UInt32> ips = new List<uint>();
                    for (uint j = 0; j < entryCount; j++)
                    {
                        ips.Add(reader.ReadUInt());
                    }
                    rule.IPRange.IPRanges = ips.ToArray();
                }
                else if (name == "Scheduling")
                {
                    rule.Schedule = new LMLoadBySchedule();
                    // One 64-bit value per weekday, read in stream order.
                    rule.Schedule.Calendar = new ulong[7];
                    for (uint j = 0; j < 7; j++)
                    {
                        rule.Schedule.Calendar[j] = reader.ReadULong();
                    }
                    rule.Schedule.Settings = reader.ReadUInt();
                    rule.Schedule.HostId = reader.ReadUInt();
                }
                RulesList.Add(rule);
            }
            Rules = RulesList.ToArray();
        } // UnMarshal(MessageReader reader)
    } // Class LMLoadEvaluatorAndRules. 
} // Namespace Obrotro.IMA.
