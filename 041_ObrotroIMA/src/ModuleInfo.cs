/*
 * Describes one file by version, name, date, size and version string. Two instances are equal when
 * all five fields match.
 */
namespace Obrotro.IMA
{
	public class ModuleInfo : ImaCustomData
	{
		// OPAQUEDATA_FILEINFO

		#region Properties
		public uint Version
		{
			get;
			set;
		}

		public string FileName
		{
			get;
			set;
		}

		public ulong FileDate
		{
			get;
			set;
		}

		public uint FileSize
		{
			get;
			set;
		}

		public string FileVersion
		{
			get;
			set;
		}
		#endregion

		#region Object Overrides
		public override bool Equals(object obj)
		{
			ModuleInfo otherInfo = obj as ModuleInfo;

			if (otherInfo == null)
			{
				return false;
			}
			else
			{
				if (this.Version != otherInfo.Version)
				{
					return false;
				}

				// The string comparisons are ordinal and case-sensitive, and two null strings
				// count as equal.
				if (this.FileName != otherInfo.FileName)
				{
					return false;
				}

				if (this.FileDate != otherInfo.FileDate)
				{
					return false;
				}

				if (this.FileSize != otherInfo.FileSize)
				{
					return false;
				}

				if (this.FileVersion != otherInfo.FileVersion)
				{
					return false;
				}
			}

			return true;
		}


		public override int GetHashCode()
		{
			// Combines the five field hashes with XOR, counting null strings as 0, so objects that
			// Equals treats as equal always hash alike. For example, Version 1 and FileSize 3
			// contribute 1 ^ 3 = 2.
			return ((this.Version.GetHashCode())
				^ (this.FileName == null ? 0 : this.FileName.GetHashCode())
				^ (this.FileDate.GetHashCode())
				^ (this.FileSize.GetHashCode())
				^ (this.FileVersion == null ? 0 : this.FileVersion.GetHashCode()));
		}
		#endregion
	}
}
