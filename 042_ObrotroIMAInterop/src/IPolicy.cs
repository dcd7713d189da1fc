/*
 * Declares the Policy subsystem calls, all routed Best and returning an IMAResult. A policy's
 * ulong uid is found from its type and name. Its base record (ImaPolicy3) and its body are then
 * read and written separately by uid. Bodies come in two shapes: ImaPolicyBody4 through the
 * 3-suffixed calls and ImaPolicyBody5 through the 4-suffixed ones.
 */
using Obrotro.IMA;
using System;

namespace Obrotro.IMA.Interop
{
    [SubSystemInterface(SubSystemId.Policy)]
    public interface IPolicy
    {
        /// <summary>
        /// The name lookup is scoped by the same int policyType that CreatePolicyObject2 takes.
        /// </summary>
        [EventHandler(2, Routing = EventRouting.Best)]
        IMAResult GetPolicyUidByName(int policyType, string name, out ulong uid);

        [EventHandler(37, Routing = EventRouting.Best)]
        IMAResult EnumeratePolicies2(bool readFromLhc, out ImaPolicy3[] policies);

        [EventHandler(3, Routing = EventRouting.Best)]
        IMAResult DeletePolicyObjectByUid(ulong uid);

        [EventHandler(38, Routing = EventRouting.Best)]
        IMAResult CreatePolicyObject2(int policyType, string name, string description, out ImaPolicy3 policy);

        [EventHandler(36, Routing = EventRouting.Best)]
        IMAResult SetPolicyBaseDetails2(ImaPolicy3 policy);

        [EventHandler(35, Routing = EventRouting.Best)]
        IMAResult GetPolicyBaseDetails2(ulong uid, out ImaPolicy3 policy);

        [EventHandler(43, Routing = EventRouting.Best)]
        IMAResult GetPolicyObjectDetails4(ulong uid, out ImaPolicyBody5 policy);

        [EventHandler(44, Routing = EventRouting.Best)]
        IMAResult SetPolicyObjectDetails4(ulong uid, ImaPolicyBody5 policy);

        /// <summary>
        /// This returns both the matching policies and their combined resultant.
        /// CalculateResultant4 instead computes a resultant for a policy array the caller supplies.
        /// </summary>
        [EventHandler(45, Routing = EventRouting.Best)]
        IMAResult SearchPolicies4(bool readFromLhc, string[] userDns, string serverName, string clientIP, string clientName, byte accessOption, string[] accessConditions, out ImaPolicy3[] policies, out ImaPolicyBody5 resultant);

        [EventHandler(39, Routing = EventRouting.Best)]
        IMAResult GetPolicyObjectDetails3(ulong uid, out ImaPolicyBody4 policy);

        [EventHandler(40, Routing = EventRouting.Best)]
        IMAResult SetPolicyObjectDetails3(ulong uid, ImaPolicyBody4 policy);

        [EventHandler(41, Routing = EventRouting.Best)]
        IMAResult SearchPolicies3(bool readFromLhc, string[] userDns, string serverName, string clientIP, string clientName, byte accessOption, string[] accessConditions, out ImaPolicy3[] policies, out ImaPolicyBody4 resultant);

        [EventHandler(46, Routing = EventRouting.Best)]
        IMAResult CalculateResultant4(bool readFromLhc, ImaPolicy3[] policies, out ImaPolicyBody5 resultant);

        [EventHandler(42, Routing = EventRouting.Best)]
        IMAResult CalculateResultant3(bool readFromLhc, ImaPolicy3[] policies, out ImaPolicyBody4 resultant);
    }
}
