/*
 * Wraps a 32-bit attribute identifier whose high 16 bits hold an authority and low 16 bits a
 * sub-authority. Equality, hashing and ordering all use that packed number, and three predefined
 * names sit under the AuthCtx subsystem.
 */
using System;

namespace Obrotro.IMA.DynamicStore
{
	public struct AttributeName : System.IComparable, System.IComparable<AttributeName>, IEquatable<AttributeName>
	{
		private uint value;

		public AttributeName(uint value) {
			this.value = value;
		}

		public AttributeName(ushort authority, ushort subAuth) {
			// Authority goes to the high half, so authority 0x0002 with sub-authority 0x0101 packs
			// to 0x00020101.
			this.value = (uint)authority << 16 | (uint)subAuth;
		}

		public AttributeName(SubSystemId authority, ushort subAuth) {
			// The enum is narrowed to 16 bits before shifting, so any higher bits of its value are
			// dropped.
			this.value = ((uint)((ushort)authority)) << 16 | (uint)subAuth;
		}

		public uint Value {
			get { return this.value; }
		}

		public ushort Authority {
			get { return (ushort)((this.value >> 16) & 0xffff); }
		}

		public ushort SubAuthority {
			get { return (ushort)(this.value & 0xffff); }
		}

		public override string ToString() {
			// Casting Authority back to SubSystemId prints the enum member name when one is
			// defined, otherwise the number.
			return ((SubSystemId)this.Authority + ":" + this.SubAuthority);
		}
		
		public override bool Equals(object obj) {
			if (obj is AttributeName) {
				return this.value.Equals(((AttributeName)obj).Value);
			}
			return false;
		}

		public override int GetHashCode() {
			return this.value.GetHashCode();
		}

		public int CompareTo(object obj) {
			if (obj is AttributeName) {
				// Comparing the whole packed value orders names by authority first, then by
				// sub-authority.
				return this.value.CompareTo(((AttributeName)obj).value);
			} else {
				// Null or any other type is rejected here, unlike Equals(object), which returns
				// false for them.
				throw new System.ArgumentException("Cannot compare to obj");
			}
		}

		public int CompareTo(AttributeName other) {
			return this.value.CompareTo(other.value);
		}

		public bool Equals(AttributeName other) {
			return this.value.Equals(other.value);
		}

		// static functions
		public static bool operator ==(AttributeName a, AttributeName b){
			return a.Equals(b);
		}
		public static bool operator !=(AttributeName a, AttributeName b){
			return !a.Equals(b);
		}
		public static bool operator <(AttributeName a, AttributeName b) {
			return a.value < b.value;
		}
		public static bool operator >(AttributeName a, AttributeName b) {
			return b < a;
		}

		// static members
		public static readonly AttributeName Name = new AttributeName(SubSystemId.AuthCtx, 0x0101);
		public static readonly AttributeName Host = new AttributeName(SubSystemId.AuthCtx, 0x0102);
		public static readonly AttributeName Zone = new AttributeName(SubSystemId.AuthCtx, 0x0103);
	}
}
