/*
 * Request and reply records for the administrator tasks, each a data contract, so only members
 * marked [DataMember] are written. Every params class inherits ParameterSetName from TaskParams,
 * and every results class inherits ErrorItems and PassthruItems from TaskResults, so a caller
 * reads errors from the same reply that carries the returned objects.
 */
using Obrotro.XenApp.Commands;
using System;
using System.Security.Principal;
using System.Management.Automation;
using System.Runtime.Serialization;

namespace Obrotro.XenApp.Service
{
    /// <summary>
    /// Administrators stays null unless set, so a reader should check it before use, not only after
    /// checking ErrorItems.
    /// </summary>
    [DataContract]
    public class GetAdministratorResults : TaskResults
    {

        /** XAAdministrator[] */

        [DataMember]
        public XAAdministrator[] Administrators { get; set; }

    }

    /// <summary>
    /// Each filter array can be left null; Current is a plain bool, so it is always sent and is
    /// false when unset.
    /// </summary>
    [DataContract]
    public class GetAdministratorParams : TaskParams
    {

        /** XAAdministrator[] */

        [DataMember]
        public XAAdministrator[] InputObject { get; set; }

        /** String[] */

        [DataMember]
        public String[] Name { get; set; }

        /** String[] */

        [DataMember]
        public String[] Id { get; set; }

        /** String[] */

        [DataMember]
        public String[] FolderPath { get; set; }

        /** bool */

        [DataMember]
        public bool Current { get; set; }

    }

    /// <summary>
    /// Pairs an array of Names with one XAAdministrator held in Template.
    /// </summary>
    [DataContract]
    public class AdministratorTaskParams : TaskParams
    {

        /** String[] */

        [DataMember]
        public String[] Names { get; set; }

        /** XAAdministrator */

        [DataMember]
        public XAAdministrator Template { get; set; }

    }

    /// <summary>
    /// Carries farm and folder privilege arrays beside the names and folder paths in a single
    /// request.
    /// </summary>
    [DataContract]
    public class AdministratorPrivilegeParams : TaskParams
    {

        /** String[] */

        [DataMember]
        public string[] Names { get; set; }

        /** FarmPrivilege[] */

        [DataMember]
        public FarmPrivilege[] FarmPrivileges { get; set; }

        /** FolderPrivilege[] */

        [DataMember]
        public FolderPrivilege[] FolderPrivileges { get; set; }

        /** String[] */

        [DataMember]
        public string[] FolderPath { get; set; }

    }
}
