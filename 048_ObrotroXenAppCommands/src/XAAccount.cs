/*
 * Represents a user or group account as a serializable data object. It is either filled in from
 * data with AccountDisplayName already set, or built from a command-line string such as
 * "CORP\jsmith" by the public constructor. The constructor splits that string into an authority
 * and an account name. ToString, Equals and GetHashCode all work from one string form, so two
 * accounts match when those strings match ignoring case.
 */
using System;
using System.Globalization;
using System.Runtime.Serialization;

namespace Obrotro.XenApp.Commands
{
    [DataContractAttribute()]
    public sealed class XAAccount : XAObject
    {
        #region Constructors
        internal XAAccount()
        {
        }

        /// <summary>
        /// Example: "corp\jsmith" gives AccountName "jsmith" and an NTDomain authority whose
        /// PrimaryName and AliasName are both "CORP". AccountDisplayName keeps "corp\jsmith"
        /// exactly as typed, and AccountId, OtherName and SearchPath stay null.
        /// </summary>
        public XAAccount(string displayName)
        {
            if (string.IsNullOrEmpty(displayName))
            {
                throw new ArgumentNullException("displayName");
            }
            var segments = displayName.Split('\\');

            string accountName;
            XAAccountAuthority accountAuthority;
            // Only input with exactly one backslash takes this branch. "jsmith" or "a\b\c" fall to
            // the else branch, where the whole string becomes AccountName and the NTDomain
            // authority gets empty names.
            if (segments.Length == 2)
            {
                accountName = segments[1];
                // The uppercase copy goes only into the authority; the display name assigned below
                // keeps the caller's original casing.
                segments[0] = segments[0].ToUpperInvariant();
                accountAuthority = new XAAccountAuthority
                                       {
                                           PrimaryName = segments[0],
                                           AliasName = segments[0],
                                           AccountAuthorityType = AccountAuthorityType.NTDomain
                                       };
            }
            else
            {
                accountName = displayName;
                accountAuthority = new XAAccountAuthority
                                       {
                                           PrimaryName = string.Empty,
                                           AliasName = string.Empty,
                                           AccountAuthorityType = AccountAuthorityType.NTDomain
                                       };
            }

            this.AccountName = accountName;
            this.AccountType = AccountTypes.None;
            this.AccountAuthority = accountAuthority;
            this.AccountDisplayName = displayName;
        }
        #endregion
        [DataMemberAttribute]
        public string AccountDisplayName
        {
            get;
            internal set;
        }
        [DataMemberAttribute]
        public string AccountName
        {
            get;
            internal set;
        }
        [DataMemberAttribute]
        public AccountTypes AccountType
        {
            get;
            internal set;
        }
        [DataMemberAttribute]
        public string AccountId
        {
            get;
            internal set;
        }
        [DataMemberAttribute]
        public XAAccountAuthority AccountAuthority
        {
            get;
            internal set;
        }
        [DataMemberAttribute]
        public string OtherName
        {
            get;
            internal set;
        }
        [DataMemberAttribute]
        public string SearchPath
        {
            get;
            internal set;
        }
        #region Overrides
        public override string ToString()
        {
            // If data was obtained from SDK then accountDisplayName will come with the right value
            // If the object was created by another cmdlet from a command line string, then we need to 
            // construct it
            if (string.IsNullOrEmpty(this.AccountDisplayName))
            {
                // When AccountDisplayName is null or empty and there is no authority, that same
                // null or empty value is returned.
                if (this.AccountAuthority == null)
                {
                    return this.AccountDisplayName;
                }

                // Rebuilds "PRIMARY\name" from the authority and account name, e.g. PrimaryName
                // "CORP" and AccountName "jsmith" give "CORP\jsmith".
                return string.Format(CultureInfo.InvariantCulture, "{0}\\{1}", this.AccountAuthority.PrimaryName, this.AccountName);
            }

            return this.AccountDisplayName;
        }
        public override bool Equals(object obj)
        {
            // Compares string forms ordinally, ignoring case, so "corp\jsmith" and "CORP\JSMITH"
            // are equal. obj need not be an XAAccount: a plain string with the same text also
            // counts as equal.
            return obj != null && this.ToString().Equals(obj.ToString(), StringComparison.OrdinalIgnoreCase);
        }
        public override int GetHashCode()
        {
            // Hashes with the same ignore-case comparer that Equals uses, so accounts that compare
            // equal get the same hash code in dictionaries and sets.
            return StringComparer.OrdinalIgnoreCase.GetHashCode(this.ToString());
        }
        #endregion
    }
}
