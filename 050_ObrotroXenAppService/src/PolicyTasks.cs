/*
 * Request and reply records for policies, policy filters, policy configurations and policy search.
 * Each of the three object kinds has the same shape: a results class holding an array, and a task
 * params class holding Names plus a single Template of the same type.
 * GetPolicyConfigurationResults names its array Policies even though it holds
 * XAPolicyConfiguration items.
 */
using System;
using System.Runtime.Serialization;
using Obrotro.XenApp.Commands;

namespace Obrotro.XenApp.Service
{
    [DataContract]
    public class GetPolicyResults : TaskResults
    {
        [DataMember]
        public XAPolicy[] Policies { get; set; }
    }

    /// <summary>
    /// Name, Id and InputObject are parallel filter arrays, and any of them may be null.
    /// </summary>
    [DataContract]
    public class GetPolicyParams : TaskParams
    {
        [DataMember]
        public String[] Name { get; set; }

        [DataMember]
        public String[] Id { get; set; }

        [DataMember]
        public XAPolicy[] InputObject { get; set; }
    }

    [DataContract]
    public class PolicyTaskParams : TaskParams
    {
        [DataMember]
        public String[] Names { get; set; }

        [DataMember]
        public XAPolicy Template { get; set; }
    }

    [DataContract]
    public class GetPolicyFilterResults : TaskResults
    {
        [DataMember]
        public XAPolicyFilter[] Filters { get; set; }
    }

    [DataContract]
    public class PolicyFilterTaskParams : TaskParams
    {
        [DataMember]
        public String[] Names { get; set; }

        [DataMember]
        public XAPolicyFilter Template { get; set; }
    }

    [DataContract]
    public class GetPolicyConfigurationResults : TaskResults
    {
        [DataMember]
        public XAPolicyConfiguration[] Policies { get; set; }
    }

    [DataContract]
    public class PolicyConfigurationTaskParams : TaskParams
    {
        [DataMember]
        public String[] Names { get; set; }

        [DataMember]
        public XAPolicyConfiguration Template { get; set; }
    }

    /// <summary>
    /// SearchPolicyResults also uses the name Policies, here holding XAPolicySearchItem items.
    /// </summary>
    [DataContract]
    public class SearchPolicyResults : TaskResults
    {
        [DataMember]
        public XAPolicySearchItem[] Policies { get; set; }
    }

    /// <summary>
    /// Search inputs: Accounts and AccessSessionConditions are arrays, server and client details
    /// are single strings, and the two Boolean? flags can be null, which a plain bool cannot be.
    /// </summary>
    [DataContract]
    public class SearchPolicyParams : TaskParams
    {

        /** XAAccount[] */

        [DataMember]
        public XAAccount[] Accounts { get; set; }

        /** String */

        [DataMember]
        public String ServerName { get; set; }

        /** String */

        [DataMember]
        public String ClientIP { get; set; }

        /** String */

        [DataMember]
        public String ClientName { get; set; }

        /** Boolean? */

        [DataMember]
        public Boolean? AllowConnectionsThroughAccessGateway { get; set; }

        /** Boolean? */

        [DataMember]
        public Boolean? AllowOtherConnections { get; set; }

        /** String[] */

        [DataMember]
        public String[] AccessSessionConditions { get; set; }

    }

}
