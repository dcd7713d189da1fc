/*
 * Defines the account, authority, credential and trust records exchanged with IMA. Most are
 * property bags deriving from ImaCustomData. ImaAAInfo, ImaAccountGroupsResult and ImaAccountGroup
 * implement ICustomMarshalledType and read or write their own fields in a fixed order. ImaAAInfo
 * round-trips its five fields in the same sequence in both directions. The two group types only
 * decode: a result is a zero-terminated run of groups, each group reads a counted list of
 * ImaAccountBasicInfo entries, and their Marshal methods throw NotSupportedException.
 */
namespace Obrotro.IMA.Interop {
    
    using System;
    using Obrotro.IMA;

	public class ImaAABasicInfo : ImaCustomData
	{
		public String TypeDesc { get; set; }
		public String PrimaryName { get; set; }
	}

	// Includes a "Marshalling" method to write the data into native interop data
	public class ImaAAInfo : ICustomMarshalledType
	{
		public String TypeDesc { get; set; }
		public String PrimaryName { get; set; }
		public String AliasName { get; set; }
		public UInt32 IndentLevel { get; set; }
		public Boolean LocalScope { get; set; }

        /// <summary>
        /// Writes TypeDesc, PrimaryName, AliasName, IndentLevel and LocalScope in that order, and
        /// UnMarshal reads them back in the same order. Changing one side without the other
        /// misaligns every later field.
        /// </summary>
        public void Marshal(MessageWriter writer)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }
    
            writer.Write(this.TypeDesc);
            // A null PrimaryName or AliasName is sent as an empty string, so after a round trip
            // these come back as "" rather than null.
            if (this.PrimaryName == null)
            {
                writer.Write("");
            }
            else
            {
                writer.Write(this.PrimaryName);
            }
            if (this.AliasName == null)
            {
                writer.Write("");
            }
            else
            {
                writer.Write(this.AliasName);
            }
            writer.Write(this.IndentLevel);
            writer.Write(this.LocalScope);
        }

        public void UnMarshal(MessageReader reader)
        {
            if (reader == null)
            {
                throw new ArgumentNullException("reader");
            }
    
            this.TypeDesc = reader.ReadString();
            this.PrimaryName = reader.ReadString();
            this.AliasName = reader.ReadString();
            this.IndentLevel = reader.ReadUInt();
            this.LocalScope = reader.ReadBool();
        }

	}

	public class ImaAccountResolveInfo : ImaCustomData
	{
		public String UserName { get; set; }
		public UInt32 AccountType { get; set; }   //IMA_ACCT_INT/IMA_ACCT_LDAP
		public String LdapDN { get; set; }
		public String OtherName1 { get; set; }    //for interactive accts
		public String OtherName2 { get; set; }    //for interactive accts
	}

	/// <summary>
	/// Carries the same fields as ImaAccountResolveInfo, with an extra leading DN.
	/// </summary>
	public class ImaAccountInfo : ImaCustomData
	{
		public String DN { get; set; }
		public String UserName { get; set; }
		public UInt32 AccountType { get; set; }   //IMA_ACCT_INT/IMA_ACCT_LDAP
		public String LdapDN { get; set; }
		public String OtherName1 { get; set; }
		public String OtherName2 { get; set; }
	}

	public class ImaAccountDN : ImaCustomData
	{
		public String AcctDN { get; set; }
	}

	public class ImaServerName : ImaCustomData
	{
		public String Name { get; set; }
	}

	public class ImaAccountBasicInfo : ImaCustomData
	{
		public String UserName { get; set; }
		public UInt32 AccountType { get; set; }   //internal or not
	}

	public class ImaAccountPrimaryInfo : ImaCustomData
	{
		public String PrimaryName { get; set; }
		public String UserName { get; set; }        //optional
		public UInt32 AccountType { get; set; }   //internal or not
	}

	public class ImaCredential : ImaCustomData
	{
		/// <summary>
		/// Starts every field non-null: UserName and AAName as a single space, and PasswordBytes as
		/// a zero-length array.
		/// </summary>
		public ImaCredential()
		{
			UserName = " ";
			AAName = " ";
			PasswordBytes = new Byte[0];
		}

		public String UserName { get; set; }
		public Byte[] PasswordBytes { get; set; }
		public String AAName { get; set; }
	}

    public class ImaTrustDescriptor : ImaCustomData
    {
        public String TypeDesc { get; set; }
        public String PrimaryName { get; set; }
        public String AliasName { get; set; }
        public String ParentName { get; set; }
        public Boolean NodeTypeKnown { get; set; }
        public Boolean TreeNode { get; set; }
        public Boolean LocalScope { get; set; }
    }

    public class ImaAccountGroupsResult : ICustomMarshalledType
    {
        public ImaAccountGroup[] Groups { get; set; }

        /// <summary>
        /// Each group is preceded by an int marker, and a zero marker ends the list. For markers 3,
        /// 9, 0 the loop reads two groups and then stops. If the first int is 0, Groups becomes an
        /// empty array, not null.
        /// </summary>
        public void UnMarshal(MessageReader reader)
        {
            int groupAAL;

            System.Collections.Generic.List<ImaAccountGroup> accountGrouList 
                = new System.Collections.Generic.List<ImaAccountGroup>();

            while ((groupAAL = reader.ReadInt()) != 0)
            {
                ImaAccountGroup accountGroup = reader.Read<ImaAccountGroup>();
                accountGrouList.Add(accountGroup);
            }

            this.Groups = accountGrouList.ToArray();
        }

        /// <summary>
        /// This type only decodes; asking it to encode throws.
        /// </summary>
        public void Marshal(MessageWriter writer)
        {
            throw new NotSupportedException();
        }
    }

    public class ImaAccountGroup : ICustomMarshalledType
    {
        public string AAName { get; set; }
        public string AAType { get; set; }
        public ImaAccountBasicInfo[] Accounts { get; set; }

        /// <summary>
        /// Reads the two names, the entry count, and a per-entry size field that is consumed to
        /// keep the reader aligned. It then reads exactly count ImaAccountBasicInfo records. With
        /// count 0, Accounts is an empty array; a negative count makes the array allocation throw.
        /// </summary>
        public void UnMarshal(MessageReader reader)
        {
            this.AAName = reader.ReadString();
            this.AAType = reader.ReadString();
            int count = reader.ReadInt();
            int basicAcctInfoSize = reader.ReadInt();
            this.Accounts = new ImaAccountBasicInfo[count];
            for (int i = 0; i < count; i++)
            {
                this.Accounts[i] = reader.Read<ImaAccountBasicInfo>();
            }
        }

        public void Marshal(MessageWriter writer)
        {
            throw new NotSupportedException();
        }
    }
}
