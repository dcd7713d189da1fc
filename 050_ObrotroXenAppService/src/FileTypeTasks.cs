/*
 * Request and reply records for reading and updating file types, built on TaskParams and
 * TaskResults.
 */
using Obrotro.XenApp.Commands;
using System;
using System.Runtime.Serialization;

namespace Obrotro.XenApp.Service
{
    /// <summary>
    /// Reply to the read request below; FileTypes uses the same XAFileType type that the update
    /// request sends.
    /// </summary>
    [DataContract]
    public class GetFileTypeResults : TaskResults
    {

        /** XAFileType[] */

        [DataMember]
        public XAFileType[] FileTypes { get; set; }

    }

    /// <summary>
    /// Read filters: three single strings, a BrowserName array, and AssociatedOnly, which is false
    /// unless set.
    /// </summary>
    [DataContract]
    public class GetFileTypeParams : TaskParams
    {

        /** string */

        [DataMember]
        public String ProgramLocation { get; set; }

        /** string */

        [DataMember]
        public String ProfileLocation { get; set; }

        /** string */

        [DataMember]
        public String ProfileProgramName { get; set; }

        /** string[] */

        [DataMember]
        public String[] BrowserName { get; set; }

        /** bool */

        [DataMember]
        public bool AssociatedOnly { get; set; }

    }

    /// <summary>
    /// The update request names servers as an array but carries a single XAFileType, not a list.
    /// </summary>
    [DataContract]
    public class UpdateFileTypeParams : TaskParams
    {

        /** string[] */

        [DataMember]
        public String[] ServerName { get; set; }

        /** bool */

        [DataMember]
        public bool LocalhostOnly { get; set; }

        /** string */

        [DataMember]
        public String ProfileLocation { get; set; }

        /** string */

        [DataMember]
        public String ProfileProgramName { get; set; }

        /** XAFileType */

        [DataMember]
        public XAFileType FileType { get; set; }

    }
}
