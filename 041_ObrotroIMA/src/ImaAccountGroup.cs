/*
 * Decodes one account group from a message stream. It reads two name strings, an account count,
 * one further int, and then that many ImaAccountBasicInfo records through reader.Read. Only
 * reading is supported, because Marshal throws NotSupportedException.
 */
using System.Collections.Generic;

namespace Obrotro.IMA
{
	public class ImaAccountGroup : ICustomMarshalledType
	{
		// OPAQUEDATA_ACCOUNTGROUP

		#region Properties
		public string AAName
		{
			get;
			set;
		}

		public string AAType
		{
			get;
			set;
		}

		public ImaAccountBasicInfo[] Accounts
		{
			get;
			set;
		}
		#endregion

		#region ICustomMarshalledType Members
		public void Marshal(MessageWriter writer)
		{
			throw new System.NotSupportedException();
		}

		public void UnMarshal(MessageReader reader)
		{
			this.AAName = reader.ReadString();
			this.AAType = reader.ReadString();

			int accountCount = reader.ReadInt();
			// Weird - we have to read something after the account count?!?!
			reader.ReadInt();


			// This check runs after both ints have been consumed. A count of zero gives an empty,
			// non-null Accounts array.
			if (accountCount < 0)
			{
				throw new System.IO.InvalidDataException("Account count must not be negative.");
			}

			List<ImaAccountBasicInfo> accountList = new List<ImaAccountBasicInfo>();

			for (int i = 0; i < accountCount; i++)
			{
				ImaAccountBasicInfo basicInfo = reader.Read<ImaAccountBasicInfo>();
				accountList.Add(basicInfo);
			}

			this.Accounts = accountList.ToArray();
		}
		#endregion
	}
}
