/*
 * Request and reply records for server tasks: lookup, edits, load, memory optimization, hotfix and
 * product feature queries. Each class extends TaskParams or TaskResults, so ErrorItems and
 * PassthruItems come back beside every result array.
 */
using Obrotro.XenApp.Commands;
using System;
using System.Security.Principal;
using System.Management.Automation;
using System.Runtime.Serialization;

namespace Obrotro.XenApp.Service
{
    [DataContract]
    public class GetServerResults : TaskResults
    {

        /** XAServer[] */

        [DataMember]
        public XAServer[] Servers { get; set; }

    }

    /// <summary>
    /// Features come back as plain strings, not objects.
    /// </summary>
    [DataContract]
    public class GetProductFeatureResults : TaskResults
    {

        /** string[] */

        [DataMember]
        public String[] Features { get; set; }

    }

    /// <summary>
    /// Edit request: a Servers name array with one XAServer in ServerTemplate, plus three Boolean
    /// flags that are all false when unset.
    /// </summary>
    [DataContract]
    public class ServerTaskParams : TaskParams
    {

        /** String[] */

        [DataMember]
        public String[] Servers { get; set; }

        /** XAServer */

        [DataMember]
        public XAServer ServerTemplate { get; set; }

        /** Boolean */

        [DataMember]
        public Boolean Enable { get; set; }

        /** Boolean */

        [DataMember]
        public Boolean Force { get; set; }

        /** Boolean */

        [DataMember]
        public Boolean LocalhostOnly { get; set; }

    }

    /// <summary>
    /// The largest filter set in this file: mostly string arrays, XAServer input objects and four
    /// Boolean flags; any array can be null, and each flag is false unless the caller sets it.
    /// </summary>
    [DataContract]
    public class GetServerParams : TaskParams
    {

        /** XAServer[] */

        [DataMember]
        public XAServer[] InputServer { get; set; }

        /** String[] */

        [DataMember]
        public String[] Name { get; set; }

        /** String[] */

        [DataMember]
        public String[] Id { get; set; }

        /** String[] */

        [DataMember]
        public String[] BrowserName { get; set; }

        /** String[] */

        [DataMember]
        public String[] FolderPath { get; set; }

        /** String[] */

        [DataMember]
        public String[] ZoneName { get; set; }

        /** Boolean */

        [DataMember]
        public Boolean OnlineOnly { get; set; }

        /** String[] */

        [DataMember]
        public String[] AccountAuthorityName { get; set; }

        /** String[] */

        [DataMember]
        public String[] LoadEvaluatorName { get; set; }

        /** String[] */

        [DataMember]
        public String[] DriverName { get; set; }

        /** String[] */

        [DataMember]
        public String[] WorkerGroupName { get; set; }

        /** Boolean */

        [DataMember]
        public Boolean ExplicitOnly { get; set; }

        /** Boolean */

        [DataMember]
        public Boolean LocalhostOnly { get; set; }

        /** Boolean */

        [DataMember]
        public Boolean CommonDataOnly { get; set; }
    }

    /// <summary>
    /// ServerLoads holds XAServerLoad items, kept apart from the XAServer data in GetServerResults.
    /// </summary>
    [DataContract]
    public class GetServerLoadResults : TaskResults
    {

        /** XAServerLoad[] */

        [DataMember]
        public XAServerLoad[] ServerLoads { get; set; }

    }

    /// <summary>
    /// Results for Get-XAMemoryOptimization cmdlet
    /// </summary>
    [DataContract]
    public class GetMemoryOptimizationResults : TaskResults
    {

        /** XAMemoryOptimizationInfo[] */

        [DataMember]
        public XAMemoryOptimizationInfo[] MemoryOptimizations { get; set; }

    }

    [DataContract]
    public class GetServerHotfixResults : TaskResults
    {

        /** XAServerHotfix[] */

        [DataMember]
        public XAServerHotfix[] Hotfixes { get; set; }

    }
}
