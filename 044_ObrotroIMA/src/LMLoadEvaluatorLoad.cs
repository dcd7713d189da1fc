/*
 * Reads one load evaluator's current load from a MessageReader: three ushorts and a count are
 * skipped, then the uid, the overall load and a counted list of RuleId and Load pairs are read.
 * Marshal throws NotSupportedException, so this type is only read.
 */
using System;
using System.Collections.Generic;

namespace Obrotro.IMA
{
    /// <summary>
    /// This class represents a Load Evaluator load.
    /// </summary>
    public class LMLoadEvaluatorLoad : ICustomMarshalledType
    {
        public ulong Uid { get; set; }
        public uint Load { get; set; }
        public LMRuleLoad[] RuleLoad { get; set; }
        public void Marshal(MessageWriter writer) 
        {
            throw new NotSupportedException();
        } 
        public void UnMarshal(MessageReader reader) 
        {
            if (reader == null)
                throw new ArgumentNullException("reader");

            reader.ReadUShort();
            reader.ReadUShort();
            reader.ReadUShort();        // overall load flags, not used
            // This count is read only to advance the reader; it is replaced at the next count
            // read.
            uint listCount = reader.ReadUInt(); // chunks of ruleload

            Uid = reader.ReadULong();

            Load = reader.ReadUInt();
            listCount = reader.ReadUInt();
            List<LMRuleLoad> ruleLoads = new List<LMRuleLoad>();
            for (uint count = 0; count < listCount; count++)
            {
                LMRuleLoad ruleLoad = new LMRuleLoad();
                ruleLoad.RuleId = reader.ReadUInt();
                ruleLoad.Load = reader.ReadUInt();
                ruleLoads.Add(ruleLoad);
            }
            RuleLoad = ruleLoads.ToArray();
        }
    }
}
