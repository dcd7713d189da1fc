/*
 * Declares the load management subsystem's operations on load evaluators, their assignments to
 * servers or users, and server load figures. Each attribute sets an event code and a routing
 * choice. Every method but two routes Best: SetServerLoadManagedState uses ByHostIdParam and
 * GetLocalServerLoadLevel uses Local. Each call returns an IMAResult, and any data comes back
 * through out parameters.
 */
namespace Obrotro.IMA.SubSystems
{
    using Obrotro.IMA;
    using System;
    using System.Runtime.CompilerServices;

    [SubSystemInterface(SubSystemId.LMS)]
    public interface ILms
    {
        /// <summary>
        /// 0x31f and 800 (0x320) are neighbouring codes for reading and writing the same cross-zone
        /// flag. Only the reader takes readFromLhc.
        /// </summary>
        [EventHandler(0x31f, Routing=EventRouting.Best)]
        IMAResult GetShareLoadInfoAcrossZones(bool readFromLhc, out bool shareLoadInfo);
        [EventHandler(800, Routing=EventRouting.Best)]
        IMAResult SetShareLoadInfoAcrossZones(bool shareLoadInfo);
        [EventHandler(12, Routing=EventRouting.Best)]
        IMAResult EnumEvaluators(out LMLoadEvaluator[] les);
        [EventHandler(0x35, Routing=EventRouting.Best)]
        IMAResult QueryLEDataByName(string name, out LMLoadEvaluatorAndRules le);
        [EventHandler(7, Routing=EventRouting.Best)]
        IMAResult RemoveLoadEvaluator(ulong uid);
        [EventHandler(0x301, Routing=EventRouting.Best)]
        IMAResult AttachLoadEvaluator(ulong leUid, ulong[] userUids);
        [EventHandler(770, Routing=EventRouting.Best)]
        IMAResult EnumEnabledServers(out ulong[] serverUids);
        [EventHandler(2, Routing=EventRouting.Best)]
        IMAResult RequestEvaluation(HostId id, ushort evalNumber, ushort scope, ushort infoType, ulong serverUid, out LMLoadEvaluatorLoad load);
        [EventHandler(0x30, Routing=EventRouting.Best)]
        IMAResult LEModifyData(LMLoadEvaluatorAndRules le);
        [EventHandler(6, Routing=EventRouting.Best)]
        IMAResult CreateLoadEvaluator(LMLoadEvaluatorAndRules le);
        [EventHandler(0x30a, Routing=EventRouting.Best)]
        IMAResult EnumLEAssignments(out LEAssignment[] les);
        /// <summary>
        /// This is the only method routed ByHostIdParam, and a HostId is its first argument.
        /// </summary>
        [EventHandler(0x323, Routing=EventRouting.ByHostIdParam)]
        IMAResult SetServerLoadManagedState(HostId hostId, bool enable);
        [EventHandler(0x19, Routing=EventRouting.Best)]
        IMAResult AdminLoadObject(ushort scope, ulong uid, out ushort model, out LMLoadEvaluatorAndRules le);
        [EventHandler(0x324, Routing=EventRouting.Best)]
        IMAResult GetLoadManagedDisabledServers(string zone, out ServerHostIdAndName[] servers);
        [EventHandler(0x31, Routing=EventRouting.Best)]
        IMAResult QueryAssignedLE(ulong firstUid, ulong secondUid, out ulong[] leUids);
        /// <summary>
        /// Both QueryServerLoad overloads carry code 0x303. They differ only in out parameters: the
        /// second also returns logonMode, ltLoad and ltMult.
        /// </summary>
        [EventHandler(0x303, Routing=EventRouting.Best)]
        IMAResult QueryServerLoad(string serverName, out uint serverLoad);
        [EventHandler(0x303, Routing=EventRouting.Best)]
        IMAResult QueryServerLoad(string serverName, out uint serverLoad, out byte logonMode, out uint ltLoad, out uint ltMult);
        [EventHandler(0x304, Routing=EventRouting.Best)]
        IMAResult QueryAllServerLoads(out ServerLoadInfo[] serverLoad);
        [EventHandler(0x328, Routing=EventRouting.Best)]
        IMAResult GetLoadEvaluatorAssignment(ulong uid, out ulong leUid);
        [EventHandler(0x329, Routing=EventRouting.Best)]
        IMAResult EnumLoadEvaluatorAssignments(bool returnApps, out ulong[] userUids, out ulong[] leUids);
        /// <summary>
        /// This is the only Local-routed method; it takes no host or server argument and returns
        /// one load number.
        /// </summary>
        [EventHandler(0x20c, Routing=EventRouting.Local)]
        IMAResult GetLocalServerLoadLevel(out uint load);
    }
}
