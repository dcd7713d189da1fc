// Stand-in for the policy subsystem (IPolicy) of the XenApp farm behind the native remote access
// client: the farm's policies, each with its name, priority, filters and body, held in memory.
// Only the calls that the load-balancing policy and session printer jobs make are served, each
// declared as 041's IPolicy declares it (event code, routing, parameters), so requests and replies
// go through the product's own marshalling (SubSystem.HandleMessage).
using System;
using System.Collections.Generic;
using System.Linq;
using Obrotro.IMA;
using Obrotro.IMA.Framework;

namespace Obrotro.Stubs.ImaRaClient
{
    /// <summary>The calls of IPolicy (Obrotro.IMA.SubSystems) that the farm serves.</summary>
    [SubSystemInterface(SubSystemId.Policy)]
    internal partial interface IFarmPolicies
    {
        [EventHandler(0x0002, Routing = EventRouting.Best)]
        IMAResult GetPolicyUidByName(int policyType, string name, out ulong uid);

        [EventHandler(0x0015, Routing = EventRouting.Best)]
        IMAResult EnumeratePolicies(bool readFromLhc, out ImaPolicy[] policies);

        [EventHandler(0x0003, Routing = EventRouting.Best)]
        IMAResult DeletePolicyObjectByUid(ulong uid);

        [EventHandler(0x0001, Routing = EventRouting.Best)]
        IMAResult CreatePolicyObject(int policyType, string name, string description, out ImaPolicy policy);

        [EventHandler(0x0013, Routing = EventRouting.Best)]
        IMAResult SetPolicyBaseDetails(ImaPolicy policy);

        [EventHandler(0x0012, Routing = EventRouting.Best)]
        IMAResult GetPolicyBaseDetails(ulong uid, out ImaPolicy policy);

        [EventHandler(0x000E, Routing = EventRouting.Best)]
        IMAResult GetPolicyObjectDetails(ulong uid, out ImaPolicyBody policy);

        [EventHandler(0x002B, Routing = EventRouting.Best)]
        IMAResult GetPolicyObjectDetails4(ulong uid, out ImaPolicyBody5 policy);

        [EventHandler(0x000F, Routing = EventRouting.Best)]
        IMAResult SetPolicyObjectDetails(ulong uid, ImaPolicyBody policy);

        [EventHandler(0x002C, Routing = EventRouting.Best)]
        IMAResult SetPolicyObjectDetails4(ulong uid, ImaPolicyBody5 policy);
    }

    internal sealed partial class PolicyService : SubSystem, IFarmPolicies
    {
        private const ushort PolicyTypeId = (ushort)SubSystemId.Policy;
        private const int LoadBalancingPolicy = 1;

        private readonly List<FarmPolicy> policies = new List<FarmPolicy>();
        private uint nextId;

        public PolicyService()
        {
            // Two load-balancing policies: one for the clients of the branch offices, which also
            // gives their sessions two printers, and one that sends streamed applications to the
            // servers.
            FarmPolicy branch = Add(LoadBalancingPolicy, "Branch Offices", "Clients in the branch offices");
            branch.Policy.FilterByClientIP = true;
            branch.Policy.AllowedIPList = new[] { "10.20.0.1-10.20.255.254" };
            branch.Body.DefaultToMainClientPrinterPrinters = new[] { @"\\PRN-01\Office Laser,ServerName=PRN-01", @"\\PRN-02\Plotter,ServerName=PRN-02,PaperSize=A4,CopyCount=2" };
            FarmPolicy streamed = Add(LoadBalancingPolicy, "Streamed Apps", "Streamed applications run on the servers");
            streamed.Body.StreamedAppDelivery = streamed.LoadBalancing.StreamedAppDelivery = 1;
            streamed.Body.StreamedAppDeliveryDeliveryOption = streamed.LoadBalancing.StreamedAppDeliveryDeliveryOption = 1;
        }

        public IMAResult GetPolicyUidByName(int policyType, string name, out ulong uid)
        {
            lock (this.policies)
            {
                FarmPolicy found = Named(policyType, name);
                uid = found == null ? 0 : found.Policy.Uid;
                return found == null ? IMAResult.EntryNotFound : IMAResult.Success;
            }
        }

        /// <summary>All policies, in the order of their priority.</summary>
        public IMAResult EnumeratePolicies(bool readFromLhc, out ImaPolicy[] policies)
        {
            lock (this.policies)
                policies = this.policies.OrderBy(p => p.Policy.Priority).Select(p => p.Policy).ToArray();
            return IMAResult.Success;
        }

        /// <summary>The policies of the same type after it move up one priority.</summary>
        public IMAResult DeletePolicyObjectByUid(ulong uid)
        {
            lock (this.policies)
            {
                FarmPolicy found = ByUid(uid);
                if (found == null)
                    return IMAResult.EntryNotFound;
                this.policies.Remove(found);
                Renumber(found.Type);
                return IMAResult.Success;
            }
        }

        /// <summary>A new policy is enabled and comes last of its type, with no filters and an empty body.</summary>
        public IMAResult CreatePolicyObject(int policyType, string name, string description, out ImaPolicy policy)
        {
            lock (this.policies)
            {
                if (String.IsNullOrEmpty(name) || Named(policyType, name) != null)
                {
                    policy = new ImaPolicy();
                    return IMAResult.InvalidArgument;
                }
                policy = Add(policyType, name, description).Policy;
                return IMAResult.Success;
            }
        }

        /// <summary>
        /// Writes the name, description, state and filters of a policy; a changed priority moves it
        /// to that place among the policies of its type (or to the last place), the others keeping
        /// their order.
        /// </summary>
        public IMAResult SetPolicyBaseDetails(ImaPolicy policy)
        {
            lock (this.policies)
            {
                FarmPolicy found = ByUid(policy.Uid);
                if (found == null)
                    return IMAResult.EntryNotFound;
                FarmPolicy named = Named(found.Type, policy.Name);
                if (String.IsNullOrEmpty(policy.Name) || (named != null && named != found))
                    return IMAResult.InvalidArgument;
                List<FarmPolicy> ordered = OfType(found.Type);
                ordered.Remove(found);
                ordered.Insert(Math.Max(0, Math.Min(policy.Priority - 1, ordered.Count)), found);
                found.Policy = policy;
                for (int i = 0; i < ordered.Count; i++)
                    ordered[i].Policy.Priority = i + 1;
                return IMAResult.Success;
            }
        }

        public IMAResult GetPolicyBaseDetails(ulong uid, out ImaPolicy policy)
        {
            lock (this.policies)
            {
                FarmPolicy found = ByUid(uid);
                policy = found == null ? new ImaPolicy() : found.Policy;
                return found == null ? IMAResult.EntryNotFound : IMAResult.Success;
            }
        }

        /// <summary>The load-balancing settings of the policy's body.</summary>
        public IMAResult GetPolicyObjectDetails(ulong uid, out ImaPolicyBody policy)
        {
            lock (this.policies)
            {
                FarmPolicy found = ByUid(uid);
                policy = found == null ? new ImaPolicyBody() : found.LoadBalancing;
                return found == null ? IMAResult.EntryNotFound : IMAResult.Success;
            }
        }

        public IMAResult GetPolicyObjectDetails4(ulong uid, out ImaPolicyBody5 policy)
        {
            lock (this.policies)
            {
                FarmPolicy found = ByUid(uid);
                policy = found == null ? new ImaPolicyBody5() : found.Body;
                return found == null ? IMAResult.EntryNotFound : IMAResult.Success;
            }
        }

        /// <summary>The streamed delivery settings are the body's own, which both forms carry.</summary>
        public IMAResult SetPolicyObjectDetails(ulong uid, ImaPolicyBody policy)
        {
            lock (this.policies)
            {
                FarmPolicy found = ByUid(uid);
                if (found == null)
                    return IMAResult.EntryNotFound;
                found.LoadBalancing = policy;
                found.Body.StreamedAppDelivery = policy.StreamedAppDelivery;
                found.Body.StreamedAppDeliverySearchReference = policy.StreamedAppDeliverySearchReference;
                found.Body.StreamedAppDeliveryDeliveryOption = policy.StreamedAppDeliveryDeliveryOption;
                return IMAResult.Success;
            }
        }

        public IMAResult SetPolicyObjectDetails4(ulong uid, ImaPolicyBody5 policy)
        {
            lock (this.policies)
            {
                FarmPolicy found = ByUid(uid);
                if (found == null)
                    return IMAResult.EntryNotFound;
                found.Body = policy;
                found.LoadBalancing.StreamedAppDelivery = policy.StreamedAppDelivery;
                found.LoadBalancing.StreamedAppDeliverySearchReference = policy.StreamedAppDeliverySearchReference;
                found.LoadBalancing.StreamedAppDeliveryDeliveryOption = policy.StreamedAppDeliveryDeliveryOption;
                return IMAResult.Success;
            }
        }

        private FarmPolicy Add(int policyType, string name, string description)
        {
            FarmPolicy added = new FarmPolicy
            {
                Type = policyType,
                Policy = new ImaPolicy
                {
                    Uid = new UID(1, PolicyTypeId, ++this.nextId).Value,
                    Name = name,
                    Description = description ?? String.Empty,
                    Enabled = true,
                    Priority = OfType(policyType).Count + 1,
                },
                LoadBalancing = new ImaPolicyBody { WorkerGroupPreferenceAndFailoverWorkerGroupUidList = new string[0] },
                Body = new ImaPolicyBody5(),
            };
            this.policies.Add(added);
            return added;
        }

        private List<FarmPolicy> OfType(int policyType)
        {
            return this.policies.Where(p => p.Type == policyType).OrderBy(p => p.Policy.Priority).ToList();
        }

        private void Renumber(int policyType)
        {
            List<FarmPolicy> ordered = OfType(policyType);
            for (int i = 0; i < ordered.Count; i++)
                ordered[i].Policy.Priority = i + 1;
        }

        private FarmPolicy Named(int policyType, string name)
        {
            return this.policies.FirstOrDefault(p => p.Type == policyType && String.Equals(p.Policy.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        private FarmPolicy ByUid(ulong uid)
        {
            return this.policies.FirstOrDefault(p => p.Policy.Uid == uid);
        }
    }

    /// <summary>
    /// A policy of the farm: its type, its base record (name, priority, state, filters) and its
    /// body, which the load-balancing form and the full form each show part of.
    /// </summary>
    internal sealed class FarmPolicy
    {
        public int Type;
        public ImaPolicy Policy;
        public ImaPolicyBody LoadBalancing;
        public ImaPolicyBody5 Body;
    }
}
