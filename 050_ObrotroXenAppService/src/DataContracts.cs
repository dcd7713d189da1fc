using Obrotro.XenApp.Commands;
using System;
using System.Runtime.Serialization;
using System.Security;

namespace Obrotro.XenApp.Service
{
    /** Results returned by ITaskServer tasks */

    [DataContract]
    public class TaskResults
    {

        /** Any non-fatal errors that occurred during processing */

        [DataMember]
        public ErrorItem[] ErrorItems { get; set; }


        /** Items from the task if -PassThru was specified */

        [DataMember]
        public String[] PassthruItems { get; set; }

    }

    /// <summary>
    /// Result record for account lookups; it inherits ErrorItems and PassthruItems from
    /// TaskResults, so non-fatal failures travel alongside whatever accounts were found.
    /// </summary>
    [DataContract]
    public class GetAccountResults : TaskResults
    {

        /** XAAccount[] */

        [DataMember]
        public XAAccount[] Accounts { get; set; }

    }

    /// <summary>
    /// Result record for account authority lookups; it carries per-item errors through the
    /// inherited TaskResults members.
    /// </summary>
    [DataContract]
    public class GetAccountAuthorityResults : TaskResults
    {

        /** XAAccountAuthority[] */

        [DataMember]
        public XAAccountAuthority[] AccountAuthorities { get; set; }

    }

    /** Parameters sent to all ITaskServer tasks */

    [DataContract]
    public class TaskParams
    {

        /** Parameter Set Name (if applicable) */

        [DataMember]
        public String ParameterSetName { get; set; }

    }

    /// <summary>
    /// Filters for an account lookup. AccountType and MaximumResults are nullable, so an unset
    /// value reaches the service as null instead of a default enum member or zero.
    /// </summary>
    [DataContract]
    public class GetAccountParams : TaskParams
    {

        /** String[] */

        [DataMember]
        public String[] AccountAuthority { get; set; }

        /** String[] */

        [DataMember]
        public String[] DisplayName { get; set; }

        /** AccountTypes? */

        [DataMember]
        public AccountTypes? AccountType { get; set; }

        /** String[] */

        [DataMember]
        public string[] BrowserName { get; set; }


        /** String */

        [DataMember]
        public String SearchPath { get; set; }

        /** String */

        [DataMember]
        public String StartAt { get; set; }

        /** int? */

        [DataMember]
        public int? MaximumResults { get; set; }

        /** ObrotroCredential */

        [DataMember]
        public ObrotroCredential Credential { get; set; }

        /** bool */

        [DataMember]
        public bool OfflineOnly { get; set; }

    }

    /// <summary>
    /// Filters for an account authority lookup; ComputeHierarchy is a plain bool, so it is always
    /// sent and defaults to false.
    /// </summary>
    [DataContract]
    public class GetAccountAuthorityParams : TaskParams
    {

        /** String[] */

        [DataMember]
        public String[] Name { get; set; }

        /** String[] */

        [DataMember]
        public String[] ServerName { get; set; }

        /** bool */

        [DataMember]
        public bool ComputeHierarchy { get; set; }

    }

    /// <summary>
    /// User name and password passed with a request. Password is a SecureString, which the data
    /// contract serializer writes without its characters, so it travels as the Password element
    /// of PasswordText, a string, for every request that embeds this record.
    /// </summary>
    [DataContract]
    public class ObrotroCredential
    {

        /** String */

        [DataMember]
        public String UserName { get; set; }

        /** SecureString */

        public SecureString Password { get; set; }

        [DataMember(Name = "Password")]
        private String PasswordText
        {
            get { return Password == null ? null : new System.Net.NetworkCredential(String.Empty, Password).Password; }
            set { Password = value == null ? null : new System.Net.NetworkCredential(String.Empty, value).SecurePassword; }
        }

    }
}
