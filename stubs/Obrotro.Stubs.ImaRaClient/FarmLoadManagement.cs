// Stand-in for the load management subsystem (ILms) of the XenApp farm behind the native remote
// access client: the farm's load evaluators with their rules, which server or application each
// is assigned to, and the load of each server as its evaluator computes it. Only the calls that
// the load evaluator, server, application and server load jobs make are served, each declared as
// 044's ILms declares it (event code, routing, parameters), so requests and replies go through the
// product's own marshalling (SubSystem.HandleMessage). An evaluator travels in one form to the farm
// and in another back (044's LMLoadEvaluator and LMLoadEvaluatorAndRules write one and read the
// other), so the farm side reads and writes it with the records below.
using System;
using System.Collections.Generic;
using System.Linq;
using Obrotro.IMA;
using Obrotro.IMA.Framework;

namespace Obrotro.Stubs.ImaRaClient
{
    /// <summary>The calls of ILms (Obrotro.IMA.SubSystems) that the farm serves.</summary>
    [SubSystemInterface(SubSystemId.LMS)]
    internal interface IFarmLoadManagement
    {
        [EventHandler(12, Routing = EventRouting.Best)]
        IMAResult EnumEvaluators(out LoadEvaluatorEntry[] les);

        [EventHandler(0x35, Routing = EventRouting.Best)]
        IMAResult QueryLEDataByName(string name, out FarmLoadEvaluator le);

        [EventHandler(7, Routing = EventRouting.Best)]
        IMAResult RemoveLoadEvaluator(ulong uid);

        [EventHandler(0x301, Routing = EventRouting.Best)]
        IMAResult AttachLoadEvaluator(ulong leUid, ulong[] userUids);

        [EventHandler(0x30, Routing = EventRouting.Best)]
        IMAResult LEModifyData(LoadEvaluatorChange le);

        [EventHandler(6, Routing = EventRouting.Best)]
        IMAResult CreateLoadEvaluator(NewLoadEvaluator le);

        [EventHandler(0x19, Routing = EventRouting.Best)]
        IMAResult AdminLoadObject(ushort scope, ulong uid, out ushort model, out FarmLoadEvaluator le);

        // 044 declares two overloads on 0x303; 052 calls the one that reads the load alone.
        [EventHandler(0x303, Routing = EventRouting.Best)]
        IMAResult QueryServerLoad(string serverName, out uint serverLoad);

        [EventHandler(0x304, Routing = EventRouting.Best)]
        IMAResult QueryAllServerLoads(out ServerLoadInfo[] serverLoad);

        [EventHandler(0x328, Routing = EventRouting.Best)]
        IMAResult GetLoadEvaluatorAssignment(ulong uid, out ulong leUid);

        [EventHandler(0x329, Routing = EventRouting.Best)]
        IMAResult EnumLoadEvaluatorAssignments(bool returnApps, out ulong[] userUids, out ulong[] leUids);

        [EventHandler(0x20c, Routing = EventRouting.Local)]
        IMAResult GetLocalServerLoadLevel(out uint load);
    }

    internal sealed class LoadManagementService : SubSystem, IFarmLoadManagement
    {
        internal const string DefaultName = "MFDefaultLE";
        internal const string AdvancedName = "LMSDefaultLE";

        private const ushort LoadObjectTypeId = (ushort)SubSystemId.LMS;
        private const ushort EvaluatorWithRules = 1;
        private const uint FullLoad = 10000;
        private const ushort ChangeAdd = 1;
        private const ushort ChangeModify = 2;
        private const ushort ChangeRemove = 3;

        private readonly ImaFarm farm;
        private readonly List<FarmLoadEvaluator> evaluators = new List<FarmLoadEvaluator>();
        /// <summary>The evaluator assigned to a server or an application, by its UID.</summary>
        private readonly Dictionary<ulong, ulong> assignments = new Dictionary<ulong, ulong>();
        private uint nextId;

        public LoadManagementService(ImaFarm farm)
        {
            this.farm = farm;
            // The two built-in evaluators, and one of the farm's own for office hours.
            Add(DefaultName, "_DEFLEDESC_", Range16(ImaUtil.LoadRuleNumberOfUsers, 100, 0));
            Add(AdvancedName, "_ADVLEDESC_", Range16(ImaUtil.LoadRuleCpuUtil, 9000, 1000), Range16(ImaUtil.LoadRuleMemoryUsage, 9000, 1000),
                new LMRule { RuleType = ImaUtil.LoadRulePageSwap, Range32 = new LMLoadByRange<uint> { FullLoad = 100 } });
            // Monday to Friday, 08:00 to 18:00: the half-hour slots 16 to 35 of each day.
            ulong[] calendar = new ulong[7];
            for (int day = (int)DayOfWeek.Monday; day <= (int)DayOfWeek.Friday; day++)
                calendar[day] = ((1UL << 36) - 1) & ~((1UL << 16) - 1);
            Add("Office Hours", "Servers for the office, open on working days",
                new LMRule { RuleType = ImaUtil.LoadRuleScheduling, Schedule = new LMLoadBySchedule { Calendar = calendar } },
                Range16(ImaUtil.LoadRuleNumberOfUsers, 50, 0));
            // XA-SRV03 runs on the advanced evaluator, the other servers on the default one.
            this.assignments[farm.Hosts[2].Uid] = this.evaluators[1].Uid;
        }

        public IMAResult EnumEvaluators(out LoadEvaluatorEntry[] les)
        {
            lock (this.evaluators)
                les = this.evaluators.Select(e => new LoadEvaluatorEntry { Uid = e.Uid, Name = e.Name, Description = e.Description, IsDefault = e.IsBuiltIn }).ToArray();
            return IMAResult.Success;
        }

        public IMAResult QueryLEDataByName(string name, out FarmLoadEvaluator le)
        {
            lock (this.evaluators)
                le = Named(name);
            if (le != null)
                return IMAResult.Success;
            le = new FarmLoadEvaluator();
            return IMAResult.EntryNotFound;
        }

        /// <summary>Reads an evaluator with its rules, the one kind of load object the jobs read; model gives that kind back.</summary>
        public IMAResult AdminLoadObject(ushort scope, ulong uid, out ushort model, out FarmLoadEvaluator le)
        {
            model = scope;
            lock (this.evaluators)
                le = scope == EvaluatorWithRules ? ByUid(uid) : null;
            if (le != null)
                return IMAResult.Success;
            le = new FarmLoadEvaluator();
            return scope == EvaluatorWithRules ? IMAResult.EntryNotFound : IMAResult.InvalidArgument;
        }

        /// <summary>A new evaluator needs a name no other evaluator has and rules of known types.</summary>
        public IMAResult CreateLoadEvaluator(NewLoadEvaluator le)
        {
            lock (this.evaluators)
            {
                if (String.IsNullOrEmpty(le.Name) || Named(le.Name) != null)
                    return IMAResult.InvalidArgument;
                FarmLoadEvaluator created = new FarmLoadEvaluator { Uid = new UID(1, LoadObjectTypeId, ++this.nextId).Value, Name = le.Name, Description = le.Description ?? String.Empty };
                IMAResult result = Apply(created, le.Rules);
                if (result.IsError)
                    return result;
                this.evaluators.Add(created);
                return IMAResult.Success;
            }
        }

        /// <summary>
        /// Renames the evaluator or changes its description, and adds, changes or removes rules;
        /// nothing is changed when one of them cannot be.
        /// </summary>
        public IMAResult LEModifyData(LoadEvaluatorChange le)
        {
            lock (this.evaluators)
            {
                FarmLoadEvaluator existing = ByUid(le.Uid);
                if (existing == null)
                    return IMAResult.EntryNotFound;
                FarmLoadEvaluator named = Named(le.Name);
                if (String.IsNullOrEmpty(le.Name) || (named != null && named != existing))
                    return IMAResult.InvalidArgument;
                FarmLoadEvaluator changed = new FarmLoadEvaluator { Uid = existing.Uid, Name = le.Name, Description = le.Description ?? String.Empty, Rules = new List<FarmLoadRule>(existing.Rules) };
                IMAResult result = Apply(changed, le.Rules);
                if (result.IsError)
                    return result;
                this.evaluators[this.evaluators.IndexOf(existing)] = changed;
                return IMAResult.Success;
            }
        }

        /// <summary>
        /// The built-in evaluators stay; the servers of a removed one go back to the default
        /// evaluator and its applications to none.
        /// </summary>
        public IMAResult RemoveLoadEvaluator(ulong uid)
        {
            lock (this.evaluators)
            {
                FarmLoadEvaluator existing = ByUid(uid);
                if (existing == null)
                    return IMAResult.EntryNotFound;
                if (existing.IsBuiltIn)
                    return IMAResult.AccessDenied;
                this.evaluators.Remove(existing);
                foreach (ulong assigned in this.assignments.Where(a => a.Value == uid).Select(a => a.Key).ToList())
                    this.assignments.Remove(assigned);
                return IMAResult.Success;
            }
        }

        /// <summary>
        /// Assigns the evaluator to the servers and applications given; evaluator 0 takes their
        /// assignment away, which puts a server back on the default evaluator.
        /// </summary>
        public IMAResult AttachLoadEvaluator(ulong leUid, ulong[] userUids)
        {
            lock (this.evaluators)
            {
                if (leUid != 0 && ByUid(leUid) == null)
                    return IMAResult.EntryNotFound;
                if (userUids.Any(uid => IsServer(uid) && !this.farm.Hosts.Any(h => h.Uid == uid)))
                    return IMAResult.EntryNotFound;
                foreach (ulong uid in userUids)
                {
                    if (leUid == 0)
                        this.assignments.Remove(uid);
                    else
                        this.assignments[uid] = leUid;
                }
                return IMAResult.Success;
            }
        }

        /// <summary>A server always has an evaluator; an application has none until one is assigned (0).</summary>
        public IMAResult GetLoadEvaluatorAssignment(ulong uid, out ulong leUid)
        {
            lock (this.evaluators)
                leUid = IsServer(uid) ? EvaluatorOf(uid).Uid : (this.assignments.TryGetValue(uid, out leUid) ? leUid : 0);
            return IMAResult.Success;
        }

        /// <summary>Every server with its evaluator, or every application that has one.</summary>
        public IMAResult EnumLoadEvaluatorAssignments(bool returnApps, out ulong[] userUids, out ulong[] leUids)
        {
            lock (this.evaluators)
            {
                KeyValuePair<ulong, ulong>[] pairs = returnApps
                    ? this.assignments.Where(a => !IsServer(a.Key)).ToArray()
                    : this.farm.Hosts.Select(h => new KeyValuePair<ulong, ulong>(h.Uid, EvaluatorOf(h.Uid).Uid)).ToArray();
                userUids = pairs.Select(p => p.Key).ToArray();
                leUids = pairs.Select(p => p.Value).ToArray();
            }
            return IMAResult.Success;
        }

        public IMAResult QueryServerLoad(string serverName, out uint serverLoad)
        {
            FarmHost host = this.farm.HostForName(serverName);
            serverLoad = host == null ? 0 : LoadOf(host);
            return host == null ? IMAResult.EntryNotFound : IMAResult.Success;
        }

        public IMAResult QueryAllServerLoads(out ServerLoadInfo[] serverLoad)
        {
            serverLoad = this.farm.Hosts.Where(h => h.Online).Select(h => new ServerLoadInfo { ServerName = h.Name, ServerLoad = LoadOf(h) }).ToArray();
            return IMAResult.Success;
        }

        /// <summary>The load of the server the request was sent to.</summary>
        public IMAResult GetLocalServerLoadLevel(out uint load)
        {
            load = LoadOf(ImaFarm.ServingHost);
            return IMAResult.Success;
        }

        /// <summary>
        /// The load (0 to 10000) that the server's evaluator gives it: the highest load of its
        /// rules. The farm measures its users (the sessions on the server) and the time of day;
        /// the rules on counters it has no figures for add no load.
        /// </summary>
        private uint LoadOf(FarmHost host)
        {
            FarmLoadRule[] rules;
            lock (this.evaluators)
                rules = EvaluatorOf(host.Uid).Rules.ToArray();
            BasicSessionInfo[] sessions;
            this.farm.Service<SessionService>(SubSystemId.Sessions).EnumServerBasicSessions(new HostId(host.Id), out sessions);
            DateTime now = DateTime.Now;
            uint load = 0;
            foreach (FarmLoadRule rule in rules)
            {
                if (rule.Type == ImaUtil.LoadRuleNumberOfUsers)
                {
                    ushort fullAt = BitConverter.ToUInt16(rule.Parameter, 0);
                    if (fullAt > 0)
                        load = Math.Max(load, (uint)Math.Min(FullLoad, sessions.Length * FullLoad / fullAt));
                }
                else if (rule.Type == ImaUtil.LoadRuleScheduling)
                {
                    ulong today = BitConverter.ToUInt64(rule.Parameter, (int)now.DayOfWeek * 8);
                    if ((today & (1UL << (now.Hour * 2 + now.Minute / 30))) == 0)
                        load = FullLoad;
                }
            }
            return load;
        }

        /// <summary>
        /// Adds, changes and removes the rules given; a rule of a type the farm does not know, or
        /// a second rule of one type, is refused.
        /// </summary>
        private IMAResult Apply(FarmLoadEvaluator evaluator, IEnumerable<LoadRuleChange> changes)
        {
            foreach (LoadRuleChange change in changes)
            {
                FarmLoadRule rule = evaluator.Rules.FirstOrDefault(r => r.Uid == change.Uid);
                if (change.ChangeType == ChangeAdd)
                {
                    if (change.Type == ImaUtil.LoadRuleUnknown || evaluator.Rules.Any(r => r.Type == change.Type))
                        return IMAResult.InvalidArgument;
                    evaluator.Rules.Add(new FarmLoadRule { Uid = new UID(1, LoadObjectTypeId, ++this.nextId).Value, Type = change.Type, Parameter = change.Parameter });
                }
                else if (rule == null)
                    return IMAResult.EntryNotFound;
                else if (change.ChangeType == ChangeModify)
                    evaluator.Rules[evaluator.Rules.IndexOf(rule)] = new FarmLoadRule { Uid = rule.Uid, Type = rule.Type, Version = (ushort)(rule.Version + 1), Parameter = change.Parameter };
                else if (change.ChangeType == ChangeRemove)
                    evaluator.Rules.Remove(rule);
                else
                    return IMAResult.InvalidArgument;
            }
            return IMAResult.Success;
        }

        private FarmLoadEvaluator EvaluatorOf(ulong serverUid)
        {
            ulong leUid;
            return (this.assignments.TryGetValue(serverUid, out leUid) ? ByUid(leUid) : null) ?? Named(DefaultName);
        }

        private FarmLoadEvaluator Named(string name)
        {
            return this.evaluators.FirstOrDefault(e => String.Equals(e.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        private FarmLoadEvaluator ByUid(ulong uid)
        {
            return this.evaluators.FirstOrDefault(e => e.Uid == uid);
        }

        private static bool IsServer(ulong uid)
        {
            return new UID(uid).TypeId == ImaUtil.ImaObjectMFServer;
        }

        private void Add(string name, string description, params LMRule[] rules)
        {
            FarmLoadEvaluator evaluator = new FarmLoadEvaluator { Uid = new UID(1, LoadObjectTypeId, ++this.nextId).Value, Name = name, Description = description };
            foreach (LMRule rule in rules)
                evaluator.Rules.Add(new FarmLoadRule { Uid = new UID(1, LoadObjectTypeId, ++this.nextId).Value, Type = rule.RuleType, Parameter = rule.GetRuleParameter() });
            this.evaluators.Add(evaluator);
        }

        private static LMRule Range16(ushort type, ushort fullLoad, ushort noLoad)
        {
            return new LMRule { RuleType = type, Range16 = new LMLoadByRange<ushort> { FullLoad = fullLoad, NoLoad = noLoad } };
        }
    }

    /// <summary>
    /// A load evaluator of the farm with its rules, written in the form that 044's
    /// LMLoadEvaluatorAndRules reads: name, UID, description, the rule count, and for each rule its
    /// name, UID, version, parameter length, settings and parameter.
    /// </summary>
    internal sealed class FarmLoadEvaluator : ICustomMarshalledType
    {
        public ulong Uid;
        public string Name;
        public string Description;
        public List<FarmLoadRule> Rules = new List<FarmLoadRule>();

        public bool IsBuiltIn
        {
            get { return Name == LoadManagementService.DefaultName || Name == LoadManagementService.AdvancedName; }
        }

        public void Marshal(MessageWriter writer)
        {
            writer.Write(Name);
            writer.Write(Uid);
            writer.Write(Description);
            writer.Write((uint)Rules.Count);
            foreach (FarmLoadRule rule in Rules)
            {
                writer.Write(ImaUtil.GetRuleName(rule.Type));
                writer.Write(rule.Uid);
                writer.Write(rule.Version);
                writer.Write((ushort)rule.Parameter.Length);
                writer.Write((ushort)0);
                writer.Write(rule.Parameter, 0, rule.Parameter.Length);
            }
        }

        public void UnMarshal(MessageReader reader)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>A rule of an evaluator: its type and its parameter as 044's LMRule encodes it.</summary>
    internal sealed class FarmLoadRule
    {
        public ulong Uid;
        public ushort Type;
        public ushort Version;
        public byte[] Parameter;
    }

    /// <summary>An evaluator as the list of evaluators gives it, in the form 044's LMLoadEvaluator reads.</summary>
    internal sealed class LoadEvaluatorEntry : ICustomMarshalledType
    {
        public ulong Uid;
        public string Name;
        public string Description;
        public bool IsDefault;

        public void Marshal(MessageWriter writer)
        {
            writer.Write(Name);
            writer.Write(Uid);
            writer.Write(Description);
            writer.Write(IsDefault);
        }

        public void UnMarshal(MessageReader reader)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// An evaluator as 044's LMLoadEvaluatorAndRules writes it for the farm: its UID (only when it
    /// exists already), name, description and rule count, then each rule, which for an existing
    /// evaluator starts with its change type: added (rule name, a zero, version, parameter),
    /// changed (rule UID, version, parameter) or removed (rule UID).
    /// </summary>
    internal abstract class LoadEvaluatorWrite : ICustomMarshalledType
    {
        public ulong Uid;
        public string Name;
        public string Description;
        public List<LoadRuleChange> Rules = new List<LoadRuleChange>();

        protected abstract bool Exists { get; }

        public void Marshal(MessageWriter writer)
        {
            throw new NotSupportedException();
        }

        public void UnMarshal(MessageReader reader)
        {
            if (Exists)
                Uid = reader.ReadULong();
            Name = reader.ReadString();
            Description = reader.ReadString();
            uint count = reader.ReadUInt();
            for (uint i = 0; i < count; i++)
            {
                LoadRuleChange rule = new LoadRuleChange { ChangeType = Exists ? reader.ReadUShort() : (ushort)1 };
                if (rule.ChangeType == 1)
                {
                    rule.Type = ImaUtil.GetRuleType(reader.ReadString());
                    reader.ReadUShort();
                    if (Exists)
                        reader.ReadUShort();
                    rule.Parameter = reader.ReadByteArray(reader.ReadUShort());
                }
                else if (rule.ChangeType == 2)
                {
                    rule.Uid = reader.ReadULong();
                    reader.ReadUShort();
                    rule.Parameter = reader.ReadByteArray(reader.ReadUShort());
                }
                else if (rule.ChangeType == 3)
                {
                    rule.Uid = reader.ReadULong();
                }
                Rules.Add(rule);
            }
        }
    }

    /// <summary>The evaluator that CreateLoadEvaluator sends.</summary>
    internal sealed class NewLoadEvaluator : LoadEvaluatorWrite
    {
        protected override bool Exists
        {
            get { return false; }
        }
    }

    /// <summary>The changes to an evaluator that LEModifyData sends.</summary>
    internal sealed class LoadEvaluatorChange : LoadEvaluatorWrite
    {
        protected override bool Exists
        {
            get { return true; }
        }
    }

    internal sealed class LoadRuleChange
    {
        public ushort ChangeType;
        public ushort Type;
        public ulong Uid;
        public byte[] Parameter;
    }
}
