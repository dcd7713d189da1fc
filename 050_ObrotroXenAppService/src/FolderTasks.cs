/*
 * Request and reply records for folder tasks (create, copy, move, rename, read) and for
 * configuration log settings and reports. Copy and move requests derive from FolderItemParams, so
 * both carry its Items array beside their own members. SetConfigurationLogParams inherits
 * Credential from ConfigurationLogTaskParams. Every class here extends TaskParams or TaskResults.
 */
using Obrotro.XenApp.Commands;
using System;
using System.Runtime.Serialization;

namespace Obrotro.XenApp.Service
{
    [DataContract]
    public class GetFolderResults : TaskResults
    {

        /** XAFolder[] */

        [DataMember]
        public XAFolder[] Folders { get; set; }

    }

    [DataContract]
    public class GetConfigurationLogParams : TaskParams
    {
        // The filters of a configuration log report (052's ConfigurationLogModel reads them).

        [DataMember]
        public String ConnectionString { get; set; }

        /// <summary>
        /// Both time bounds are nullable DateTime values, so a request can send one, both or
        /// neither.
        /// </summary>
        [DataMember]
        public DateTime? TimePeriodFrom { get; set; }

        [DataMember]
        public DateTime? TimePeriodTo { get; set; }

        /// <summary>
        /// ItemType is a nullable enum, so null stays distinct from every LogItemType value.
        /// </summary>
        [DataMember]
        public LogItemType? ItemType { get; set; }

        [DataMember]
        public String ItemName { get; set; }

        [DataMember]
        public String AccountName { get; set; }
    }

    [DataContract]
    public class ConfigurationLogTaskParams : TaskParams
    {
        /// <summary>
        /// Subclasses such as SetConfigurationLogParams inherit this Credential member.
        /// </summary>
        [DataMember]
        public ObrotroCredential Credential { get; set; }
    }

    [DataContract]
    public class SetConfigurationLogParams : ConfigurationLogTaskParams
    {
        [DataMember]
        public XAConfigurationLog Setting { get; set; }
    }

    /// <summary>
    /// Setting and Entries are separate members, and either may be null.
    /// </summary>
    [DataContract]
    public class GetConfigurationLogResults : TaskResults
    {
        [DataMember]
        public XAConfigurationLog Setting { get; set; }

        /// <summary>
        /// The entries of a configuration log report.
        /// </summary>
        [DataMember]
        public XAConfigurationLogEntry[] Entries { get; set; }
    }

    /// <summary>
    /// FolderPath is an array, so one request can name several folders; both flags are plain bools
    /// that default to false.
    /// </summary>
    [DataContract]
    public class NewFolderParams : TaskParams
    {
        /** String[] */

        [DataMember]
        public String[] FolderPath { get; set; }

        /** bool */

        [DataMember]
        public bool CopyPrivilegesFromParent { get; set; }

        /** bool */

        [DataMember]
        public bool Force { get; set; }
    }

    [DataContract]
    public class FolderItemParams : TaskParams
    {

        /** String[] */

        [DataMember]
        public string[] Items { get; set; }
    }

    [DataContract]
    public class CopyFolderParams : FolderItemParams
    {
        /** String */

        [DataMember]
        public String ToFolderPath { get; set; }

        /** bool */

        [DataMember]
        public bool Force { get; set; }
    }

    /// <summary>
    /// Rename takes single strings, unlike the array-based create and copy requests.
    /// </summary>
    [DataContract]
    public class RenameFolderParams : TaskParams
    {

        /** String */

        [DataMember]
        public String FolderPath { get; set; }

        /** String */

        [DataMember]
        public String NewName { get; set; }

    }

    /// <summary>
    /// Adds FromFolderPath, ToFolderPath and Force to the Items array inherited from
    /// FolderItemParams.
    /// </summary>
    [DataContract]
    public class MoveFolderParams : FolderItemParams
    {
        /** String */

        [DataMember]
        public string ToFolderPath { get; set; }

        /** String */

        [DataMember]
        public string FromFolderPath { get; set; }

        /** bool */

        [DataMember]
        public bool Force { get; set; }
    }

    /// <summary>
    /// Carries folder path strings and XAFolder objects side by side, plus a Recurse flag.
    /// </summary>
    [DataContract]
    public class GetFolderParams : TaskParams
    {

        /** String[] */

        [DataMember]
        public String[] FolderPath { get; set; }

        /** bool */

        [DataMember]
        public bool Recurse { get; set; }

        /** XAFolder[] */

        [DataMember]
        public XAFolder[] InputFolder { get; set; }

    }
}
