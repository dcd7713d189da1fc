/*
 * Carries one AA entry (type description, primary and alias names, indent level and a local-scope
 * flag) and converts it to and from a message stream. Marshal and UnMarshal walk the five fields
 * in the same order, so the two orders must be changed together or round-tripping breaks. Both
 * throw ArgumentNullException when given a null writer or reader.
 */
using System;

namespace Obrotro.IMA
{
	public class ImaAAInfo : ICustomMarshalledType
	{
		// OPAQUEDATA_QUERYAAINFO_CONTENTLIST

		#region Properties
		public string TypeDesc
		{
			get;
			set;
		}

		public string PrimaryName
		{
			get;
			set;
		}

		public string AliasName
		{
			get;
			set;
		}

		public uint IndentLevel
		{
			get;
			set;
		}

		public bool LocalScope
		{
			get;
			set;
		}
		#endregion

		#region ICustomMarshalledType Members
		public void Marshal(MessageWriter writer)
		{
			if (writer == null)
			{
				throw new ArgumentNullException("writer");
			}

			writer.Write(TypeDesc);

			// A null name is written as an empty string; TypeDesc is written as it stands, with no
			// such substitution.
			if (PrimaryName == null)
			{
				writer.Write(String.Empty);
			}
			else
			{
				writer.Write(PrimaryName);
			}

			if (AliasName == null)
			{
				writer.Write(String.Empty);
			}
			else
			{
				writer.Write(AliasName);
			}

			writer.Write(IndentLevel);
			writer.Write(LocalScope);
		}

		public void UnMarshal(MessageReader reader)
		{
			if (reader == null)
			{
				throw new ArgumentNullException("reader");
			}

			TypeDesc = reader.ReadString();
			PrimaryName = reader.ReadString();
			AliasName = reader.ReadString();
			IndentLevel = reader.ReadUInt();
			LocalScope = reader.ReadBool();
		}
		#endregion
	}
}
