/*
 * Request and reply records for application tasks: lookup filters, edits that carry an application
 * template, icon and report queries, and ICA file options. Each class is a data contract deriving
 * from TaskParams or TaskResults, so the base members travel with every message. No DataMember
 * here sets a Name, so each wire name is the property name, and renaming a property changes the
 * message a peer expects.
 */
using Obrotro.XenApp.Commands;
using System;
using System.Security.Principal;
using System.Management.Automation;
using System.Runtime.Serialization;

namespace Obrotro.XenApp.Service
{
    [DataContract]
    public class GetAppResults : TaskResults
    {

        /** XAApplication[] */

        [DataMember]
        public XAApplication[] Apps { get; set; }

    }

    /// <summary>
    /// Icons returns XAApplicationIcon items, and AppTaskParams sends one the other way through
    /// IconStream.
    /// </summary>
    [DataContract]
    public class GetAppIconResults : TaskResults
    {

        /** XAApplicationIcon[] */

        [DataMember]
        public XAApplicationIcon[] Icons { get; set; }

    }

    /// <summary>
    /// Apps here holds XAApplicationReport items, not XAApplication as in GetAppResults, so the
    /// same member name carries a different element type.
    /// </summary>
    [DataContract]
    public class GetAppReportResults : TaskResults
    {

        /** XAApplicationReport[] */

        [DataMember]
        public XAApplicationReport[] Apps { get; set; }

    }

    /// <summary>
    /// One record serves several application edits, bundling names, an AppTemplate, accounts,
    /// servers, worker groups, file types, an icon, Force and NewNamePrefix; any reference member
    /// may be null, and Force is false unless set.
    /// </summary>
    [DataContract]
    public class AppTaskParams : TaskParams
    {

        /** String[] */

        [DataMember]
        public String[] Apps { get; set; }

        /** XAApplication */

        [DataMember]
        public XAApplication AppTemplate { get; set; }

        /** XAAccount[] */

        [DataMember]
        public XAAccount[] Accounts { get; set; }

        /** String[] */

        [DataMember]
        public String[] ServerNames { get; set; }

        /** String[] */

        [DataMember]
        public String[] WorkerGroupNames { get; set; }

        /** XAFileType[] */

        [DataMember]
        public XAFileType[] FileTypes { get; set; }

        /** XAApplicationIcon */

        [DataMember]
        public XAApplicationIcon IconStream { get; set; }

        /** bool */

        [DataMember]
        public bool Force { get; set; }

        /** String */

        [DataMember]
        public String NewNamePrefix { get; set; }

    }

    /// <summary>
    /// Lookup filters for applications; Session is an int array while the other filters are string
    /// or object arrays, and LocalhostOnly is false when not set.
    /// </summary>
    [DataContract]
    public class GetAppParams : TaskParams
    {

        /** XAApplication[] */

        [DataMember]
        public XAApplication[] InputApp { get; set; }

        /** String[] */

        [DataMember]
        public String[] Name { get; set; }

        /** String[] */

        [DataMember]
        public String[] Id { get; set; }

        /** String[] */

        [DataMember]
        public String[] FolderPath { get; set; }

        /** String[] */

        [DataMember]
        public String[] FileTypeName { get; set; }

        /** String[] */

        [DataMember]
        public String[] LoadEvaluatorName { get; set; }

        /** XAAccount[] */

        [DataMember]
        public XAAccount[] Account { get; set; }

        /** String[] */

        [DataMember]
        public String[] Server { get; set; }

        /** String[] */

        [DataMember]
        public String[] WorkerGroup { get; set; }

        /** int[] */

        [DataMember]
        public int[] Session { get; set; }

        /** bool */

        [DataMember]
        public bool LocalhostOnly { get; set; }

    }

    /// <summary>
    /// Every option except App and HttpServerName is nullable, so null stays distinct from a chosen
    /// false or zero; HttpServerPortNumber, a ushort, can only hold 0 through 65535.
    /// </summary>
    [DataContract]
    public class GetIcaFileParams : TaskParams
    {

        /** String */

        [DataMember]
        public String App { get; set; }

        /** String */

        [DataMember]
        public String WindowType { get; set; }

        /** ColorDepth? */

        [DataMember]
        public ColorDepth? ColorDepth { get; set; }

        /** EncryptionLevel? */

        [DataMember]
        public EncryptionLevel? EncryptionLevel { get; set; }

        /** AudioType? */

        [DataMember]
        public AudioType? SoundType { get; set; }

        /** bool? */

        [DataMember]
        public bool? UseSeamless { get; set; }

        /** bool? */

        [DataMember]
        public bool? UseCompression { get; set; }

        /** bool? */

        [DataMember]
        public bool? UseSsl { get; set; }

        /** String */

        [DataMember]
        public String HttpServerName { get; set; }

        /** UInt16? */

        [DataMember]
        public ushort? HttpServerPortNumber { get; set; }

    }

    /// <summary>
    /// IcaFile comes back as a string array, not a single string.
    /// </summary>
    [DataContract]
    public class GetIcaFileResults : TaskResults
    {
        /** String[] */

        [DataMember]
        public String[] IcaFile { get; set; }

    }
}
