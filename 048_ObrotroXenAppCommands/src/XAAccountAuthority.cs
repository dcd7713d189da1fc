/*
 * Holds the authority part of an account, such as a domain, in the string form "Type/Name". The
 * public constructor parses that form and ToString writes it back, so "NTDomain/CORP" survives a
 * round trip. The nullable flags and indent level are set only through internal setters or by
 * deserialization.
 */
using System;
using System.Runtime.Serialization;

namespace Obrotro.XenApp.Commands
{
    [DataContractAttribute()]
    public sealed class XAAccountAuthority : XAObject
    {
        #region Constructors
        internal XAAccountAuthority()
        { 
        }

        /// <summary>
        /// Empty pieces are dropped when splitting, so "NTDomain//CORP" still yields two segments.
        /// "CORP" or "NTDomain/CORP/X" throw ArgumentException. AliasName is not set by this
        /// constructor.
        /// </summary>
        public XAAccountAuthority(string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                throw new ArgumentNullException("str");
            }
            // Split on the Distinguished Name delimiter
            var segs = str.Split(new[] { DNDelimiter }, StringSplitOptions.RemoveEmptyEntries);
            // Ensure that out split results in two segments.
            if (segs.Length != 2)
            {
                throw new ArgumentException(LocalizedStrings.InvalidStringRepresentation, "str");
            }

            // This Enum.Parse overload is case-sensitive and throws ArgumentException for a name
            // that is not an AccountAuthorityType member.
            this.AccountAuthorityType = (AccountAuthorityType)Enum.Parse(typeof(AccountAuthorityType), segs[0]);
            this.PrimaryName = segs[1];
        }
        #endregion
        #region Constants
        private const char DNDelimiter = '/';
        #endregion
        [DataMemberAttribute]
        public string PrimaryName
        {
            get;
            internal set;
        }
        [DataMemberAttribute]
        public string AliasName
        {
            get;
            internal set;
        }
        [DataMemberAttribute]
        public AccountAuthorityType AccountAuthorityType
        {
            get;
            internal set;
        }
        [DataMemberAttribute]
        public bool? IsPrimary
        {
            get;
            internal set;
        }
        [DataMemberAttribute]
        public bool? IsLocal
        {
            get;
            internal set;
        }
        [DataMemberAttribute]
        public int? IndentLevel
        {
            get;
            internal set;
        }
        #region Overrides
        public override string ToString()
        {
            // Writes the enum name, the '/' delimiter and PrimaryName, the same layout the string
            // constructor expects.
            return this.AccountAuthorityType.ToString() + DNDelimiter + this.PrimaryName;
        }
        #endregion
    }
}
