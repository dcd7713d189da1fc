/*
 * Data contract for one error or message entry that TaskResults returns in ErrorItems, carrying
 * message text, identifiers, a numeric result, a category and an IsError flag.
 */
using Obrotro.XenApp.Commands;
using System;
using System.Runtime.Serialization;
using System.Security;

namespace Obrotro.XenApp.Service
{
    /// <summary>
    /// ErrorCategory is sent as an int, not as an enum type.
    /// </summary>
    [DataContract]
    public class ErrorItem
    {

        /** String */

        [DataMember]
        public string Message { get; set; }

        /** String */

        [DataMember]
        public String ErrorId { get; set; }

        /** Int */

        [DataMember]
        public int Result { get; set; }

        /** Boolean */

        [DataMember]
        public Boolean IsError { get; set; }

        /** String */

        [DataMember]
        public String Target { get; set; }

        /** int */

        [DataMember]
        public int ErrorCategory { get; set; }

    }
}
