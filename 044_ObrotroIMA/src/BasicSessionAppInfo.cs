/*
 * Describes one application in a session by its UID, importance and browser names. Ordering, typed
 * equality and the hash all depend on RecordName alone, so two entries with the same name count as
 * the same.
 */
using System;

namespace Obrotro.IMA
{
    public class BasicSessionAppInfo : ImaCustomData, IComparable<BasicSessionAppInfo>, IEquatable<BasicSessionAppInfo>
    {
        public UID AppUid { get; set; }
        public uint AppImportance { get; set; }
        public string RecordName { get; set; }
        public string BrowserName { get; set; }
        public string InitialBrowserName { get; set; }

        public int CompareTo(BasicSessionAppInfo other)
        {
            // A null RecordName on this instance, or a null other, throws; string.CompareTo is
            // culture-sensitive.
            return RecordName.CompareTo(other.RecordName);
        }

        public bool Equals(BasicSessionAppInfo other)
        {
            return RecordName.Equals(other.RecordName);
        }

        public override int GetHashCode()
        {
            return RecordName == null ? 0 : RecordName.GetHashCode();
        }
    }
}
