/*
 * Declares the Policy subsystem's calls for finding, creating, editing, searching and combining
 * policies, all with Best routing and an IMAResult return. A policy has a header record, ImaPolicy
 * or the later ImaPolicy3, and a body record, ImaPolicyBody, ImaPolicyBody4 or ImaPolicyBody5,
 * each read and written through separate calls. Method suffixes do not match body suffixes: the
 * calls ending in 3 use ImaPolicyBody4, and those ending in 4 use ImaPolicyBody5.
 */
namespace Obrotro.IMA.SubSystems
{
    [SubSystemInterface(SubSystemId.Policy)]
    public interface IPolicy
    {
        /// <summary>
        /// policyType is an int, the same form that CreatePolicyObject and CreatePolicyObject2
        /// take.
        /// </summary>
        [EventHandler(0x0002, Routing = EventRouting.Best)]
        IMAResult GetPolicyUidByName(int policyType, string name, out ulong uid);
        [EventHandler(0x0015, Routing = EventRouting.Best)]
        IMAResult EnumeratePolicies(bool readFromLhc, out ImaPolicy[] policies);

        /// <summary>
        /// Calls ending in 2 use ImaPolicy3 headers. Codes for the newer calls run from 0x0023 to
        /// 0x002E, after the 0x0001 to 0x0017 range of the original ones.
        /// </summary>
        [EventHandler(0x0025, Routing = EventRouting.Best)]
        IMAResult EnumeratePolicies2(bool readFromLhc, out ImaPolicy3[] policies);

        /// <summary>
        /// Only a UID is taken, so there is a single delete for every header and body generation.
        /// </summary>
        [EventHandler(0x0003, Routing = EventRouting.Best)]
        IMAResult DeletePolicyObjectByUid(ulong uid);
        [EventHandler(0x0001, Routing = EventRouting.Best)]
        IMAResult CreatePolicyObject(int policyType, string name, string description, out ImaPolicy policy);

        [EventHandler(0x0026, Routing = EventRouting.Best)]
        IMAResult CreatePolicyObject2(int policyType, string name, string description, out ImaPolicy3 policy);

        [EventHandler(0x0013, Routing = EventRouting.Best)]
        IMAResult SetPolicyBaseDetails(ImaPolicy policy);

        [EventHandler(0x0024, Routing = EventRouting.Best)]
        IMAResult SetPolicyBaseDetails2(ImaPolicy3 policy);

        [EventHandler(0x0012, Routing = EventRouting.Best)]
        IMAResult GetPolicyBaseDetails(ulong uid, out ImaPolicy policy);

        [EventHandler(0x0023, Routing = EventRouting.Best)]
        IMAResult GetPolicyBaseDetails2(ulong uid, out ImaPolicy3 policy);
        [EventHandler(0x000E, Routing = EventRouting.Best)]
        IMAResult GetPolicyObjectDetails(ulong uid, out ImaPolicyBody policy);

        [EventHandler(0x002B, Routing = EventRouting.Best)]
        IMAResult GetPolicyObjectDetails4(ulong uid, out ImaPolicyBody5 policy);

        [EventHandler(0x000F, Routing = EventRouting.Best)]
        IMAResult SetPolicyObjectDetails(ulong uid, ImaPolicyBody policy);
        [EventHandler(0x002C, Routing = EventRouting.Best)]
        IMAResult SetPolicyObjectDetails4(ulong uid, ImaPolicyBody5 policy);

        /// <summary>
        /// Takes user DNs, a server name, client IP and name, an access option and conditions, and
        /// returns a header array plus one resultant body.
        /// </summary>
        [EventHandler(0x0016, Routing = EventRouting.Best)]
        IMAResult SearchPolicies(bool readFromLhc, string[] userDns, string serverName, 
            string clientIP, string clientName, byte accessOption, string[] accessConditions, out ImaPolicy[] policies, out ImaPolicyBody resultant);

        [EventHandler(0x002D, Routing = EventRouting.Best)]
        IMAResult SearchPolicies4(bool readFromLhc, string[] userDns, string serverName,
                                 string clientIP, string clientName, byte accessOption, string[] accessConditions,
                                 out ImaPolicy3[] policies, out ImaPolicyBody5 resultant);

        [EventHandler(0x0027, Routing = EventRouting.Best)]
        IMAResult GetPolicyObjectDetails3(ulong uid, out ImaPolicyBody4 policy);
        [EventHandler(0x0028, Routing = EventRouting.Best)]
        IMAResult SetPolicyObjectDetails3(ulong uid, ImaPolicyBody4 policy);
        [EventHandler(0x0029, Routing = EventRouting.Best)]
        IMAResult SearchPolicies3(bool readFromLhc, string[] userDns, string serverName,
            string clientIP, string clientName, byte accessOption, string[] accessConditions,
            out ImaPolicy3[] policies, out ImaPolicyBody4 resultant);

        /// <summary>
        /// Takes headers of the same type that the matching search returns, so that search's
        /// policies output can be passed in; the resultant body type also matches that search.
        /// </summary>
        [EventHandler(0x0017, Routing = EventRouting.Best)]
        IMAResult CalculateResultant(bool readFromLhc, ImaPolicy[] policies, out ImaPolicyBody resultant);
        
        [EventHandler(0x002E, Routing = EventRouting.Best)]
        IMAResult CalculateResultant4(bool readFromLhc, ImaPolicy3[] policies, out ImaPolicyBody5 resultant);

        [EventHandler(0x002A, Routing = EventRouting.Best)]
        IMAResult CalculateResultant3(bool readFromLhc, ImaPolicy3[] policies, out ImaPolicyBody4 resultant);
    }
}
