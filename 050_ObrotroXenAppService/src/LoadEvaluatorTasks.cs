/*
 * Request and reply records for load evaluator tasks: lookup, edits that carry a template, and
 * attaching an evaluator to targets. Each class derives from TaskParams or TaskResults.
 */
using Obrotro.XenApp.Commands;
using System;
using System.Security.Principal;
using System.Management.Automation;
using System.Runtime.Serialization;

namespace Obrotro.XenApp.Service
{
    [DataContract]
    public class GetLoadEvaluatorResults : TaskResults
    {

        /** XALoadEvaluator[] */

        [DataMember]
        public XALoadEvaluator[] LoadEvaluators { get; set; }

    }

    /// <summary>
    /// BrowserName is a single string here, while the other filters are arrays.
    /// </summary>
    [DataContract]
    public class GetLoadEvaluatorParams : TaskParams
    {

        /** XALoadEvaluator[] */

        [DataMember]
        public XALoadEvaluator[] InputObject { get; set; }

        /** String[] */

        [DataMember]
        public String[] Name { get; set; }

        /** String[] */

        [DataMember]
        public String[] Id { get; set; }

        /** String[] */

        [DataMember]
        public String[] ServerName { get; set; }

        /** String */

        [DataMember]
        public String BrowserName { get; set; }
    }

    /// <summary>
    /// RemovedRules sends rule types as an array of its own, separate from the Template object.
    /// </summary>
    [DataContract]
    public class LoadEvaluatorTaskParams : TaskParams
    {

        /** String[] */

        [DataMember]
        public String[] Names { get; set; }

        /** XALoadEvaluator */

        [DataMember]
        public XALoadEvaluator Template { get; set; }

        /** LoadEvaluatorRuleType[] */

        [DataMember]
        public LoadEvaluatorRuleType[] RemovedRules { get; set; }

    }

    /// <summary>
    /// One Name is paired with an array of TargetNames.
    /// </summary>
    [DataContract]
    public class AttachLoadEvaluatorParams : TaskParams
    {

        /** String */

        [DataMember]
        public String Name { get; set; }

        /** String[] */

        [DataMember]
        public String[] TargetNames { get; set; }

        /** bool: TargetNames are application names; false, server names */

        [DataMember]
        public bool IsTargetApp { get; set; }

    }
}
