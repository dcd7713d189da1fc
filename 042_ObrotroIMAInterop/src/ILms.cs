/*
 * Declares the LMS subsystem interface, each method bound to an ImaEvents id through EventHandler.
 * It covers a farm-wide share-load flag, listing, creating, changing, removing and attaching load
 * evaluators, evaluator assignments, and per-server load-managed state and evaluation. Evaluators
 * are addressed by UInt64 uid, or by name in QueryLEDataByName, and LMLoadEvaluatorAndRules is the
 * shape used both to read one and to write one.
 */
using System;
using Obrotro.IMA;

namespace Obrotro.IMA.Interop
{
    /// <summary> 
    /// Load Management System (LMS) IMA Interface.
    /// </summary>
    [SubSystemInterface(SubSystemId.LMS)]
    public interface ILms
    {
        #region Events

        [EventHandler((UInt16)ImaEvents.IMA_EVENT_GET_SHARE_LOAD_INFO_ACROSS_ZONES, Routing = EventRouting.Best)]
        IMAResult GetShareLoadInfoAcrossZones(bool readFromLhc, out bool shareLoadInfo);

        [EventHandler((UInt16)ImaEvents.IMA_EVENT_SET_SHARE_LOAD_INFO_ACROSS_ZONES, Routing = EventRouting.Best)]
        IMAResult SetShareLoadInfoAcrossZones(bool shareLoadInfo);

        [EventHandler((UInt16)ImaEvents.IMA_EVENT_LE_ENUM)]   
        IMAResult EnumEvaluators(out LMLoadEvaluator[] les);

        [EventHandler((UInt16)ImaEvents.IMA_EVENT_LE_QUERY_DATA_BY_NAME)]   
        IMAResult QueryLEDataByName(String name, out LMLoadEvaluatorAndRules le);

        [EventHandler((UInt16)ImaEvents.IMA_EVENT_LE_REMOVE_LOAD_EVALUATOR)]   
        IMAResult RemoveLoadEvaluator(UInt64 uid);

        [EventHandler((UInt16)ImaEvents.IMA_EVENT_LE_ATTACH_LOAD_EVALUATOR)]   
        IMAResult AttachLoadEvaluator(UInt64 uid, UInt64 appUid, UInt64[] serverUids);

        [EventHandler((UInt16)ImaEvents.IMA_EVENT_LE_ENUM_ENABLED_SERVERS)]   
        IMAResult EnumEnabledServers(out UInt64[] serverUids);

        /// <summary>
        /// RequestEvaluation and SetServerLoadManagedState take a HostId first parameter and use
        /// ByHostIdParam routing, while the other calls name servers by UInt64 uid or zone.
        /// </summary>
        [EventHandler((UInt16)ImaEvents.IMA_EVENT_LE_REQUEST_EVALUATION, Routing=EventRouting.ByHostIdParam)]   
        IMAResult RequestEvaluation(HostId id, UInt16 evalNumber, UInt16 scope, UInt16 infoType, UInt64 serverUid, 
            out LMLoadEvaluatorLoad load);

        [EventHandler((UInt16)ImaEvents.IMA_EVENT_LE_MODIFY_DATA)]   
        IMAResult LEModifyData(LMLoadEvaluatorAndRules le);

        [EventHandler((UInt16)ImaEvents.IMA_EVENT_LE_CREATE_LOAD_EVALUATOR)]   
        IMAResult CreateLoadEvaluator(LMLoadEvaluatorAndRules le);

        [EventHandler((UInt16)ImaEvents.IMA_EVENT_GET_LE_ASSIGNMENTS)]
        IMAResult EnumLEAssignments(out LEAssignment[] les);

        [EventHandler((UInt16)ImaEvents.IMA_EVENT_SET_SERVER_LOADMANAGED_STATE, Routing=EventRouting.ByHostIdParam)]
        IMAResult SetServerLoadManagedState(HostId hostId, Boolean enable);

        [EventHandler((UInt16)ImaEvents.IMA_EVENT_LE_ADMIN_QUERY, Routing=EventRouting.Best)]   
        IMAResult AdminLoadObject(UInt16 scope, UInt64 uid, out UInt16 model, out LMLoadEvaluatorAndRules le);

        [EventHandler((UInt16)ImaEvents.IMA_EVENT_GET_LOADMGS_DISABLED_SVR, Routing=EventRouting.Best)]
        IMAResult GetLoadManagedDisabledServers(String zone, out ServerHostIdAndName[] servers);

        /// <summary>
        /// Takes two UInt64 uids and returns an array of evaluator uids.
        /// </summary>
        [EventHandler((UInt16)ImaEvents.IMA_EVENT_LE_ASSIGNMENTS, Routing = EventRouting.Best)]   
        IMAResult QueryAssignedLE (UInt64 firstUid, UInt64 secondUid, out UInt64[] leUids);

        #endregion
    };
}
