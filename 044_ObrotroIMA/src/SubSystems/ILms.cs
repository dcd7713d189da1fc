namespace Obrotro.IMA.SubSystems
{
    using Obrotro.IMA;
    using System;
    using System.Runtime.CompilerServices;

    /// <summary>
    /// Routing differs per method: most use Any, but RequestEvaluation, SetServerLoadManagedState
    /// and GetLocalServerLoadLevel use source, host-id or local direct routing.
    /// </summary>
    [SubSystemInterface(SubSystemId.Lms)]
    public interface ILms
    {
        [EventHandler(0x31f, Routing=EventRouting.Any)]
        IMAResult GetShareLoadInfoAcrossZones(bool readFromLhc, out bool shareLoadInfo);
        /// <summary>
        /// Code 800 is 0x320, directly after the getter's 0x31f.
        /// </summary>
        [EventHandler(800, Routing=EventRouting.Any)]
        IMAResult SetShareLoadInfoAcrossZones(bool shareLoadInfo);
        [EventHandler(12, Routing=EventRouting.Any)]
        IMAResult EnumEvaluators(out LMLoadEvaluator[] les);
        [EventHandler(0x35, Routing=EventRouting.Any)]
        IMAResult QueryLEDataByName(string name, out LMLoadEvaluatorAndRules le);
        [EventHandler(7, Routing=EventRouting.Any)]
        IMAResult RemoveLoadEvaluator(ulong uid);
        [EventHandler(0x301, Routing=EventRouting.Any)]
        IMAResult AttachLoadEvaluator(ulong leUid, ulong[] userUids);
        [EventHandler(770, Routing=EventRouting.Any)]
        IMAResult EnumEnabledServers(out ulong[] serverUids);
        /// <summary>
        /// Only this method routes OnSource, so the evaluation is requested from the host given by
        /// id.
        /// </summary>
        [EventHandler(2, Routing=EventRouting.OnSource)]
        IMAResult RequestEvaluation(HostId id, ushort evalNumber, ushort scope, ushort infoType, ulong serverUid, out LMLoadEvaluatorLoad load);
        [EventHandler(0x30, Routing=EventRouting.Any)]
        IMAResult LEModifyData(LMLoadEvaluatorAndRules le);
        [EventHandler(6, Routing=EventRouting.Any)]
        IMAResult CreateLoadEvaluator(LMLoadEvaluatorAndRules le);
        [EventHandler(0x30a, Routing=EventRouting.Any)]
        IMAResult EnumLEAssignments(out LEAssignment[] les);
        /// <summary>
        /// Routed by the HostId argument, so hostId selects which server handles the call.
        /// </summary>
        [EventHandler(0x323, Routing=EventRouting.WithHostId)]
        IMAResult SetServerLoadManagedState(HostId hostId, bool enable);
        [EventHandler(0x19, Routing=EventRouting.Any)]
        IMAResult AdminLoadObject(ushort scope, ulong uid, out ushort model, out LMLoadEvaluatorAndRules le);
        [EventHandler(0x324, Routing=EventRouting.Any)]
        IMAResult GetLoadManagedDisabledServers(string zone, out ServerHostIdAndName[] servers);
        [EventHandler(0x31, Routing=EventRouting.Any)]
        IMAResult QueryAssignedLE(ulong firstUid, ulong secondUid, out ulong[] leUids);
        /// <summary>
        /// Both QueryServerLoad overloads share code 0x303; the second returns logon mode and
        /// ltLoad and ltMult alongside the load, so the two signatures must stay compatible with
        /// the same event.
        /// </summary>
        [EventHandler(0x303, Routing=EventRouting.Any)]
        IMAResult QueryServerLoad(string serverName, out uint serverLoad);
        [EventHandler(0x303, Routing=EventRouting.Any)]
        IMAResult QueryServerLoad(string serverName, out uint serverLoad, out byte logonMode, out uint ltLoad, out uint ltMult);
        [EventHandler(0x304, Routing=EventRouting.Any)]
        IMAResult QueryAllServerLoads(out ServerLoadInfo[] serverLoad);
        [EventHandler(0x328, Routing=EventRouting.Any)]
        IMAResult GetLoadEvaluatorAssignment(ulong uid, out ulong leUid);
        [EventHandler(0x329, Routing=EventRouting.Any)]
        IMAResult EnumLoadEvaluatorAssignments(bool returnApps, out ulong[] userUids, out ulong[] leUids);
        /// <summary>
        /// Local direct routing returns the load level of the server this call runs on, with no
        /// server argument.
        /// </summary>
        [EventHandler(0x20c, Routing=EventRouting.LocalDirectOnSource)]
        IMAResult GetLocalServerLoadLevel(out uint load);
    }
}
