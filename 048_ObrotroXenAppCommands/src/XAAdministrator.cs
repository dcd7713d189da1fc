/*
 * Describes an administrator as a serializable record whose text identity is AdministratorName.
 * The public constructor stores a command-line string there and ToString returns it. The id, type,
 * enabled flag and privilege arrays stay null unless set internally or by deserialization.
 */
using System;
using System.Runtime.Serialization;

namespace Obrotro.XenApp.Commands
{
    [DataContractAttribute()]
    public class XAAdministrator : XAObject
    {
        #region Constructors
        internal XAAdministrator()
        { 
        }

        /// <summary>
        /// Rejects only null and empty input; a string of spaces is accepted and stored as given.
        /// </summary>
        public XAAdministrator(string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                throw new ArgumentNullException("str");
            }
            this.AdministratorName = str;
        }
        #endregion
        [DataMemberAttribute]
        public string AdministratorName
        {
            get;
            internal set;
        }
        [DataMemberAttribute]
        public string AdministratorId
        {
            get;
            internal set;
        }
        [DataMemberAttribute]
        public AdministratorType? AdministratorType
        {
            get;
            internal set;
        }
        [DataMemberAttribute]
        public bool? Enabled
        {
            get;
            internal set;
        }
        [DataMemberAttribute]
        public FarmPrivilege[] FarmPrivileges
        {
            get;
            internal set;
        }
        [DataMemberAttribute]
        public AdministratorFolder[] FolderPrivileges
        {
            get;
            internal set;
        }
        #region Overrides
        /// <summary>
        /// Neither this class nor XAObject overrides Equals, so two instances with the same name
        /// are still distinct objects when compared.
        /// </summary>
        public override string ToString()
        {
            return this.AdministratorName;
        }
        #endregion
    }
}
